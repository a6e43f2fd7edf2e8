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

// Enter confirms a dialog unless it asks not to or the focus is in a text area.
window.ElDialog_Init = (dotNet, id) => {
    const element = document.getElementById(id);
    if (!element) return;
    element.addEventListener("keydown", async e => {
        if (e.key !== "Enter" || e.target.tagName === "TEXTAREA") return;
        if (await dotNet.invokeMethodAsync("ElDialog_GetDoNotConfirmOnEnter")) return;
        e.preventDefault();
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

// No image capture is available in the browser without a library: report failure.
window.copyElementScreenshotToClipboard = selector => false;

// Copies a formatted text (html) and its plain form at once; editors take the one they can show.
window.copyRichTextToClipboard = (html, plainText) => navigator.clipboard.write([new ClipboardItem({
    "text/html": new Blob([html], { type: "text/html" }),
    "text/plain": new Blob([plainText], { type: "text/plain" })
})]);
