// The functions the UI calls by name through IJSRuntime.
window.localStorageService = {
    storeValueAsStringByKey: (key, value) => localStorage.setItem(key, value),
    loadValueAsStringByKey: key => localStorage.getItem(key),
    removeValueByKey: key => localStorage.removeItem(key)
};

window.downloadFileFromBase64 = (fileName, base64) => {
    const link = document.createElement("a");
    link.href = "data:application/octet-stream;base64," + base64;
    link.download = fileName;
    link.click();
};

window.triggerFileDownload = (fileName, url) => {
    const link = document.createElement("a");
    link.href = url;
    link.download = fileName ?? "";
    link.click();
};

window.scrollToElement = id => document.getElementById(id)?.scrollIntoView({ behavior: "smooth", block: "start" });
window.scrollToSelector = selector => document.querySelector(selector)?.scrollIntoView({ behavior: "smooth", block: "nearest" });

// Enter confirms a dialog unless it asks not to or the focus is in a text area.
window.ElDialog_Init = (dotNet, id) => {
    const element = document.getElementById(id);
    if (!element) return;
    element.addEventListener("keydown", async e => {
        if (e.key !== "Enter" || e.target.tagName === "TEXTAREA") return;
        if (await dotNet.invokeMethodAsync("ElDialog_GetDoNotConfirmOnEnter")) return;
        e.preventDefault();
        // The inputs bind on change: the value typed last reaches the dialog before it confirms.
        e.target.dispatchEvent(new Event("change", { bubbles: true }));
        await dotNet.invokeMethodAsync("ElDialog_HandleKeyPressAsync", e.key);
    });
};

window.ElDialog_SelectFirstInput = (dotNet, id) =>
    document.getElementById(id)?.querySelector("input:not([type=hidden]):not([disabled]), textarea, select")?.focus();

// Enter in the search box opens the focused item, or the first one when none is focused.
window.Init_SubscriptionSearchBoxCore = (dotNet, id) => {
    const element = document.getElementById(id);
    if (!element) return;
    element.addEventListener("keydown", async e => {
        if (e.key !== "Enter") return;
        const index = await dotNet.invokeMethodAsync("SubscriptionSearchBoxCore_GetFocusedIndex");
        const items = element.querySelectorAll(".dropdown-item");
        (items[Math.max(index, 0)])?.click();
    });
};

// Copies the chart drawn as SVG inside the element as a PNG image; false when the element holds no SVG
// or the browser refuses the clipboard. The styles the page's CSS gives are written into a copy of the
// SVG, as an image drawn from it sees no style sheet.
window.copyElementScreenshotToClipboard = async selector => {
    const element = document.querySelector(selector);
    const svg = element?.tagName.toLowerCase() === "svg" ? element : element?.querySelector("svg");
    if (!svg || !navigator.clipboard?.write || typeof ClipboardItem === "undefined") return false;
    try {
        const { width, height } = svg.getBoundingClientRect();
        const copy = svg.cloneNode(true);
        const originals = [svg, ...svg.querySelectorAll("*")], copies = [copy, ...copy.querySelectorAll("*")];
        originals.forEach((original, i) => {
            const style = getComputedStyle(original);
            for (const name of ["fill", "stroke", "stroke-width", "stroke-dasharray", "opacity", "font-size", "font-family", "font-weight", "text-anchor", "dominant-baseline", "display"])
                copies[i].style.setProperty(name, style.getPropertyValue(name));
        });
        copy.setAttribute("xmlns", "http://www.w3.org/2000/svg");
        copy.setAttribute("width", width);
        copy.setAttribute("height", height);
        const url = URL.createObjectURL(new Blob([new XMLSerializer().serializeToString(copy)], { type: "image/svg+xml" }));
        const image = new Image();
        await new Promise((resolve, reject) => { image.onload = resolve; image.onerror = reject; image.src = url; });
        const canvas = document.createElement("canvas");
        canvas.width = Math.ceil(width);
        canvas.height = Math.ceil(height);
        const context = canvas.getContext("2d");
        context.fillStyle = "#fff";
        context.fillRect(0, 0, canvas.width, canvas.height);
        context.drawImage(image, 0, 0);
        URL.revokeObjectURL(url);
        const png = await new Promise(resolve => canvas.toBlob(resolve, "image/png"));
        await navigator.clipboard.write([new ClipboardItem({ "image/png": png })]);
        return true;
    } catch {
        return false;
    }
};

// Copies a formatted text (html) and its plain form at once; editors take the one they can show.
window.copyRichTextToClipboard = (html, plainText) => navigator.clipboard.write([new ClipboardItem({
    "text/html": new Blob([html], { type: "text/html" }),
    "text/plain": new Blob([plainText], { type: "text/plain" })
})]);
