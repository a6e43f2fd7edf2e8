/*
 * Renders an HTML acquisition list for one cell group, reached through a route that requires a
 * GUID segment. ExecuteAsync sets the shared layout, then writes markup in one top-to-bottom pass:
 * a header with an inline SVG logo, the experiment name, cell group name and cell count, then a
 * picture next to the components ordered by position, and finally a numbered table with one row
 * per acquisition cell. All data comes from the page model's AcquisitionList and
 * PatCellExplosionPicture, read through the Model property. Fixed markup goes out through
 * WriteLiteral without encoding, while model values go through Write or WriteAttributeValue, which
 * HTML-encode them. The service properties at the end are set by the framework before the page
 * runs.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    #line 1 "/src/SollaRix.Server/Views/_ViewImports.cshtml"
    using System

    #line default
    #line hidden
    ;
    using System.Linq;
    #line 2 "/src/SollaRix.Server/Views/_ViewImports.cshtml"
    using System.Threading.Tasks

    #line default
    #line hidden
    ;
    /// <summary>
    /// The route template makes this page match only when the cellGroupId segment parses as a GUID,
    /// so a path with any other value there does not reach this page. The metadata-update attribute
    /// means that, when code is hot-reloaded, a new type replaces this one rather than the existing
    /// type being edited in place.
    /// </summary>
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", @"/Pages/AcquisitionListPage.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("RouteTemplate", @"{cellGroupId:guid}")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Pages_AcquisitionListPage : global::Microsoft.AspNetCore.Mvc.RazorPages.Page
    {
        #pragma warning disable 1998
        /// <summary>
        /// Produces the whole response body by appending to the page output in the order the calls
        /// appear, so reordering any two writes reorders the HTML. There is no await, which is why
        /// warning 1998 is suppressed; the method runs synchronously and returns a completed task.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // The leading newline is written before Layout is assigned, but it still belongs to
            // the body that the layout wraps.
            WriteLiteral("\n");
#nullable restore
#line 3 "/src/SollaRix.Server/Pages/AcquisitionListPage.cshtml"
  
	// Razor renders the layout after the body has run, so assigning Layout here still wraps
	// everything this method writes in the shared _Layout page.
	Layout = "_Layout";

#line default
#line hidden
#nullable disable
            // Opens the outer div and the header table. The logo is inline SVG whose images are
            // embedded as PNG data URIs, so the header needs no separate image requests.
            WriteLiteral(@"<div>
	<table class=""header"">
		<tr>
			<td >
				<svg width=""144"" xmlns=""http://www.w3.org/2000/svg"" xmlns:xlink=""http://www.w3.org/1999/xlink"" viewBox=""0 0 295.63 70""><defs><image id=""image"" width=""47"" height=""64"" xlink:href=""data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAADAAAABBCAYAAACXfCfjAAAACXBIWXMAAAsSAAALEgHS3X78AAAGIElEQVRoQ+2aX2/aWB6Gn/fYmAllM1I6bSptL3KRueqXyEfvF5ibSnM1vYhW3f7LBO1kCBRj/969AFJoIODGYVNpX8kixBifx8fnz4OPbLMukrR2x57jTQWcR8v7lwqdAMGr9AqYnE72CtN92/XvAPwegIGA9TA3APPCC0gnJyf5cDjs9Ka9vHpSZREh23uBkOSUkvPrvB51RlW/35+en59XzCD8LcS3ANnx8XE3y7KDGEVfmQ7qLBURzjo43T5d+5miSEl1Vkfp2uPUS8O6rsefPn2aAPVdANnJyUmnLMt+WepI8vNkjoAn4SiylJJnNfRgEbiOiKRUAtchBrY+F4UHRVEMz8/Pp7br5WNymF39s7MzvXnzpiii6Bed9Dzq+DUSL2U9TdKBI/K1Z20xBpJUYY8tX2Y171KWiFGUV1+uyrOzs0qSlmvhplAXFxep1+vl9bg+qM2REy9BvwIvsPtIOQ9cA4CxK9AQ9DGSsblMmS57B7384uIiAbdrYJGISCmlbth9WU+deIH5p9GhoMMeAIymgisECg0Q/ZRSNyLWtsEbgMlkooiQrExKHeMDwROLQ+xDUMEeAMClJQT/QRxI6oQjc1iTye3ufKUGbEtIxhmQYTqCDlIB7AVgPhR1MB0gM84062zWnntzw7TF17FheXvofD3XrAx3fngvfftD5ocHeMi+/c5J2I");
            // The SVG markup continues across several consecutive WriteLiteral chunks that split
            // it in the middle of attributes and data URIs. These chunks must stay adjacent and in
            // this order, or the SVG and the HTML after it become malformed.
            WriteLiteral(@"Z4ZZO2fkfbAIsTBmBBePX/22LbJdJUYoqphWqwtQGmTYDFlQugAqaevdZL+7bFoKnMlcW1zNh4minVTna32731HW0CwKzwE2CMGGLGQCmoPZ8Sb4nFfCQ2Hy1fCg0jYpKlbO3xbQIsrvxYMMB8Nh6ArpFKIhZz+7sjVTNwX6bgXcoYROXxaDSqTk9Pb0G0BWDbllQihmE+S/pD1jvLl7bHpFRt+5Ll2ajQdZ0xqKzPRS8ND4vD8vXr17d8oC0AhAIvasADWe9k/xFJH5GGqa6rTQ1xOVYKz31A1VcfWJKalbQGAIAIQyl0bTxI1qeU4n1K6WrqeroLQCZZkrMveT3KR1Uv9abv379fW3hoE0BfeyGbKiVNI8UkIr4AX6qqKncBSClZklM/xVHvqH779m3NBp2ENgGM0MypJXLbnSxSl5yfUkplnufZNgDNr34+yutRPapmEnh379UeAIBJEgX4iUhHlo8jkiN0mEW2tQ0sfLju1GVRF+OIGB4fH9/48LpjWgMwTpJyxIGtI8RLELKPsMdOqbqr9AIrIhSpDOk6OhpUpT4XRTY4OTmpz8/PzRqItgA0/1WjwPQTPMfG+CnWtaTSW8YB09yHoT0AmM1sc+DAcIQosJ4CJXaNtG0kbuzD0C4AzCC6zGyuy3wu5N3mQo19GNoFWKhTNv87bzgbNQ19GNoFgFUIe/a6axr7MLQPsJzv8edGPgz/V8o7s8t9vxyvbDtMO6B9gMVJv0cpG+sktAtwM5nj+5TSTXUS2gWA+yllY52EdgHur5QNdRLaA7i3Un6PTkJ7AK0oZVOdhBYBgIVSToSGli9T6GNK8e8sy66mxFalzBcP+Cad2QO+YuUB3/pjNu1onBWl9BT0hZzrlNLf3W73b0llnufbeiLyPDc9+NfbZ/Hnn78t2s3a2wce4UhcVZWqqtLp6V/pFa8yZmVMmufbz7dXAytOrA7iJyqeRIp/TCYTT2fZWgPAzbPi8uey/qXzy8qzYkkrD7zbAwCYOXEX3JfTU8svIh");
            WriteLiteral(@"IR/JzqtLURL7JwY+fTMq/ycVmWG924NYD7OvEiTd24LYB7O/EippkbtwUA93fiRRq5cZsAcD8nXqSRG7cJcF8nXsQ0cOM2AeB+TrxIIzduG2A524V2c3Z240c3EjfNDw+w+RaajZrfbvvI6jm3zWCX38yHegvVxjViajPFLucN6z739a5pJPc3AN1u16PRyJLqyp5ixnO5vjLzXmFPAE3kfqUGUkpRRz1BMyHB+ggg/BfsZcUW0EzubwCePXsWHz58qIooxllHg6h5F8mABkgH2A/Z5a6mgdw/qlWLwIrcs8PKxUe3bhSarR19dCt3gRsj22X17qNcOw27r5/WN++/7lgj0P+rbPpFAu4A+FGyt4b5UPkvEP1rQQ0j15UAAAAASUVORK5CYII=""/><image id=""image-2"" width=""45"" height=""64"" xlink:href=""data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAAC4AAABBCAYAAACuG5a4AAAACXBIWXMAAAsSAAALEgHS3X78AAAEP0lEQVRoQ+2aS28aSRhFz61+IGyUkexJHM1EIxbOKn/C/38ZKbtZsIiUh2U0Y2EY+vHdWYA9foFN3KCJxJFaIOguThddVQ33k20eQ5IefeOZeFXDHaHb7d+STYDgQ/oAzE/nzzqJ3p89fwLgUwAGArZzEjfiS2kBaTgc5pPJpDioD/LmsMkiQrbXyktySsn5Vd5Oi2kzGAzq0WjUsJB31/L3xbOTk5NelmX9mMZAmfptlsoIZwVO6xqqUaSkNmujcutZOkiTtm1n3759mwPtNsWz4XBYVFU1qCodSX6TzBFwGI4ySyl58Y08bATcRkRSqoCrEGNb38vS47IsJ6PRqLbdPnbsj5LDorfPzs708ePHsoxyUBbpTbTxPhLvZB0nqe+IfFUjBpLUYM8sX2Qtn1OWiGlUl/9cVmdnZ40kddnrNzLn5+fp4OAgb2dtvzVHTrwDvQfeYg+Qclb0OGDsBj");
            WriteLiteral(@"QBfY1kbC5SpouD/kF+fn6egO57/JqISCmlXtgDWcdOvMX8bvRKULBG3KgWXCJQaIwYpJR6EbF2bPwoN+Lz+VwRIVmZlArjvuDQ4hX2K1DJuh7HlSUEfyH6kopwZA5rPn/edLoJd3rctoRknAEZphAUSCWwVny5BBSYAsiMMy0Gf+fScE/8Drb4b26/va3iv30Wx67Z9eVs5frbBXvxXbMX3zV78V2zF981e/FdsxffNXvxXbMX3zV78V2zF981e/FdsxffNXvxXbMX3zWr/619ObIt22qaRtxJI5/mqdila3EBMmSys3AqiiYr8jwvh8MheZ6vlbmdk0pam5N2J26EltJSgejncNiW7avZbEZd1/VS5lEkefrb1H9c5e20+PVOTirpgXx34gAmSfTAAzkdW34bkYjgl9SmZp34dU7qvK7yJp9VVTU5OTm5yUnv79+ZuHGSlCP6to4Q70DIPsKeOaVmlbXAighFqkK6ikLjptL3sszGw+GwHY1G5p58V+JajrwSM0jwBhvjY6wrSZUjrvP9B/xITtqVOCym1hzoG44QJdYxUGG3SLHm2I1z0i7FYSHfY5HY9YAGaL3o1HUzysY5aZfi15N0tnyeC2Jp+1QUvnFO2qU43JW3F4/PYeOctGvx2zx/mVywUU76096r/LTiqy+VxSp3f9sWdz9nzQp7zR3x5ZJsoda4RdQ2NXa1HDybXrfPxbYrpFqixrRCLdirbhNuxHu9nqfTqSW1jV1jZhZXMpdmOeK3KA6qZS6XnzkzrjOl1snu9Xrr7w5TStFGO0eaWL7A+gog/DesrRB6KRbLldN8tXwhNImIeZayR1fcG/HXr1/Hly9fmjLKWVZoHC2fIxnQGKmPvc2pE6QGMwNfpOBzyhhH49l0Om1OT08fyHdSBfdSxOZVdJ3VHb6UTesWO6v0fCnasFK009ral7JJba4eeW3xxiY/ybfAU7/yV4r/39nqgNsm/wJXsuMNsU4EkwAAAABJRU5ErkJggg==""/></defs><tit");
            WriteLiteral(@"le>Element 1</title><g class=""cls-1""><g id=""Ebene_2"" data-name=""Ebene 2""><g id=""Ebene_1-2"" data-name=""Ebene 1""><rect class=""cls-2"" y=""9"" width=""257.47"" height=""11.54""/><rect class=""cls-2"" y=""28.29"" width=""257.47"" height=""11.52""/><rect class=""cls-2"" y=""48.23"" width=""257.47"" height=""12.02""/><use class=""cls-3"" transform=""translate(13.63 5)"" xlink:href=""#image""/><polygon class=""cls-4"" points=""18.32 60.24 18.32 9 51.2 9 51.2 20.52 33.76 20.52 33.76 28.29 49.89 28.29 49.89 39.81 33.76 39.81 33.76 48.23 51.89 48.23 51.89 60.24 18.32 60.24""/><use class=""cls-3"" transform=""translate(55.63 5)"" xlink:href=""#image-2""/><polygon class=""cls-4"" points=""60.02 60.24 60.02 9 75.69 9 75.69 48.26 91.52 48.26 91.52 60.24 60.02 60.24""/><image class=""cls-3"" width=""32"" height=""25"" transform=""translate(87.63 24)"" xlink:href=""data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAACEAAAAaCAYAAAA5WTUBAAAACXBIWXMAAAsSAAALEgHS3X78AAACt0lEQVRIS82WTWsbSRCGn7d7ZoRk4YND4sDmoINzyp/Q/z8actuDDgbbKyR2jSytpOl69yDJH7EcdnYJ9gsNQ0931TM1VdUt27y1qmOTknRs/v/IP/la");
            WriteLiteral(@"Hd49cZwAwbf0DVhfrP8zUO/3nr8D8D0AAwEvgWT7ACAgjUajarFY1IPtoGpP2hwRst0ZRJJTSq7uq7Ksl+1wONxOJpOWHYifgjyFyOfn572ccz+WMVRWv+TURDjXOL3q7RVtUaSkkktsXLxKg7Qopaxub2/XQDkGkUejUb3ZbIabjc4kf0rmDDgJR5NTSt5F6l9J4BIRSWkD3IeY2/qjaTxvmmYxmUy2tsthfSVJ4/FYl5eXTRPNsKnTpyjxNRJfZH1IUt8RRxP4NRlIUou9sjzLhauUE7GMzd3fd5vxeNxK0iEaFcB0Ok2DwaAqq9Iv5syJL6CvwGfsIVJFh0gAxm5BC9BNJGMzS1mzQX9QTafTBDxG4vAQESml1At7KOuDE58xvxmdCmo6QhhtBXcIFJojhimlXkS8yK8KYL1eKyIkK0upNu4LTixOsU9BDXyPI+R2Cp8xbu7jkt+/dsYUWNIq7m2x0h/7b7PxqpxvuAqWc2xcf7AOJ//gdWhE7rHgYU2yAAAAAElFTkSuQmCC""/><rect class=""cls-4"" x=""91.36"" y=""28.29"" width=""19.9"" height=""11.5""/><image class=""cls-3"" width=""51"" height=""66"" transform=""translate(114.63 4)"" xlink:href=""data:image/png;base64,iVB");
            WriteLiteral(@"ORw0KGgoAAAANSUhEUgAAADQAAABDCAYAAADTXyaSAAAACXBIWXMAAAsSAAALEgHS3X78AAANzElEQVRoQ+2b205cSZaGvz9i7zwBTjDYrqKoaWoqpR7Jl/UC9ej1An2JNBduFaWmfShsQ0KSh5074p+LnYkBg0l86JZa80shTpGR+e0Va0XEWoFs85+k4r4OXyJJuq/PXfJnPml95utu1RUALVp4znPxHGaz2b1w7XbbHMABBwYy4EVbGfCrAC1AlgBhuDeMs9kszudrxVqax7SWgu17gSQ5XsR8EctUFKPUarVSr9dLL170M/ztEvBTcF8EdBVkf3+/uLi4KNqzdmvamraLomiHeejUsW7ZRSzssOh7l1xLWapTkYoqFWlW12VVlnXVmXbmk/ZkvrGxUb948SKxsN5tYJ8FdBPk7OysVZZlJ4TQ9czrltehWAevI7p2bgUIhCDfAiUwOTtDlkJlM8VcUHBhMykzE8wFHSYppcnem73qb/wtcQvUg4EWMGEwGBSnp6etGGMXWM+5eBSdtnLWYwVtCbZsbwLriDZQ8KlpJxmoMTPgQmgI+TyjM0lDB97H5Pd1qE+A0fHx8QyovwhoARP39vZKzuimkDbqMmyFzDbyU/AzzFPENmjL9iNET1KJHblnyiEl23OJiWAEjJw9lMI745dB/MPR/7B9XJbl+dHRUWU7XR1k5bC9hNnd3W3lnHuhHbZq9CySdi3tCv0APMviiew+gQ2hrnEbu+BD5LtLpnm6NaYyTAVTpHPsd4hNZ5e4mBLn4/F4PP3111/nknTVSisBXYVJKa2HOmzPyT+EwF+c9ZMDP5L9HWJbuI/oAW1wqeY97gsIS1mNwyegNswxY4t1C7BGDulVmOvPXq9XHB8fh0XfS90LdBNGc+2kgh9Dyj/bGiB+kvU9ytugdQhdcIkvQcJyqLvf5VL+8NUZlAwtgWXOwZtk9WKMrZzzctxr+iTQbTAq9GNIGhj/FfgZvGd4LLQOC+eHq/6yCshSV/oqAFHCoA7");
            WriteLiteral(@"QRbSDQpmdo7N122J9J9Aymu3t7ZV1Xa+FOmw3ltHA5P+xNJD5EWlHsGbcForNrHkQxF1ajhHAEYjY0XJQE8xufY9bzbaQBoNBAXSLVGxm9ENI/tnkv1oaCP4L8QTYADpCD/GVq/KN9kW61UJL65yenrbKstwQekbgL7YGwM+NZdgB1oEW16fYfbriJ8u2jFKXC/ayPRjwrimn/f39YjKZdEMdthLskvNPiJ/Ae0ifA3PVCulKq0F50SfwwQfj4uflHm4lfQS0DASL7cx6ndlGeddoT/B9EwBY4+Ewy3A8B2ZAhZlazAT1olMh00Zqg9tAaTtLIYEzknUP3G0W0v7+fhyPx92Y4mat/F1Ae+DvwdugddttSavALKdUAs2BqWEsOAfOkUYij2xVAJJbKKzRWH8d6C18c2qYBTyHkMFWs1X6SNeAlr6zsM5aMo8Rz4y/s9gR2hC0eRAMNagCRoahzDvkt5i3kt5bGoInAEgdm03hTYkt21tAD9tSOAWPbVcxhNrBbrfbH0HdtNDSdzoxx34STwPatfxUVh/cBUruh4FLGKaGc8Ex8BpxJMJRJv+JeB9g6GYKImhb+ZGtTcM26Am4j9QSHtl6ixjllKvYiku/u6ZLoKV1Li4uihhjLztvgp5meCrzGLxOA7NKaLbtJKlyM73eIP6QOUT6XfJR8+HCsDbjok5zgNQqCs2rnsu4Hp37CbYDbGbcA80Nbwm8d+XJeDyuB4PBR1DXLPT8+fMwHA5b9bheU6HHTjxt1hr3DR0RCrj35GkgS5rT7JiPZf5A/C/S38n8kYvidVmnIZ08mU6nVWiXCaCeX8Ru3S1nMbQt9VB+k8S6pA4Jy2mUXb4NPUaPWo+q33777aPz0FUgDYfDOJ1O21Fx3TlsIW/L7lv0hEq49wgAYEwCphZDmml2CPq7nP9eK74sND+ZxzTp9/rzly9fJj5ELj3neTjZOJlMJpOLVqt1FuexXRd1yxGKuqiKlsc2k8PDw5omcl7TNaDZbBaLomh7HtdF2jJ");
            WriteLiteral(@"sQliX3ezRtAIMGDE3jJsAwBHW75g/ouLL2OadVIxfv349Pz4+vnaUlqQDDhIvqYFqf39/NmES63kdARyd18q1+i4YWABJ0i+//BLevXtXVOdVp8YbNI7ZV3MUWPrO/WqsM5M4RxwbHYGPVOQ3STopVIyPjo4qIN+cLld+tiQfHh5mPuwaADg+Pl6uabdmgi4tNJ1ONZ/PYx3rlnLRxTT5ANzW6mcaIxJoBj7Hfhfwnwp6qxhP5/P55PXr13NugflooObvl5a78fs7de2pp5RC4SIqqES0JbWaHfSK1mGxrbFn4HMpvHcI75PSEJj0+/2VYG7KV3Rf30sLzWYz2ZabdNPldp0PlrnXOrYzqJaYgs4tnwRxmuBiOp1WNwLAN9GtWx+DsAPSKiCXEmoshKpm9dcIe1KmclZ0iprPsM5DtepUWl0iGyfbc9uznHI1C7PUarVujUpfW/fmFB4kNWFblztrJUkphJCLorh08m+prwv0Qcv1KAvduTP+Fvr6U+7frP8HWlFNdDRhsRSsHCm/VF/Xh4wWsXuxljlix5xzqOt6uQR8U3/6ukAAJkiKiBKpHWJoFamIVVV9q9lwTbcBWWBL10qCq8hYoCjcAros6kPzYt6up3UBBDW59ZXHfKgun1q73bYkS8pITYpJSrAymCQFiQLTAW/I2srWJrDW6XRag8FglfPUF+naNIgx5lp1cvYcM7NdGS9LgKtIQGzSUNqw82Pl/Dg69oHucDgsacC/GdQlUKfTcVmWqUhFZTMBRpiJ0Iwm2bFKwk+YSHMg3EDazgpPU9Z2zvlRWZadRXp5JSg1CosWFy0sfn/r6wtotsmS8pMnT+pYxqnm8VzKp8AZDdwcyIh42yDX1PRzpjVVvOi4NZ8r6WWy3wO4Rv0w6b6cNG+YmqVvlgJBP2gOE6c0hlG7mTLAAS8DnYI2aG4hnPkI5dNPiq0+lpB3M3iFqu7l//xP10gxRaTHmKp+cgtvhnsAyQNXMmqAUF2y0VhKxF8Mf8Ixi+0c7bRi53b8l2g6NtuVOlebe5ze+zsJvR7a7+OR3m1ST8UbBbiYdDgj1+ezuh58BbrjeaXMuKqqqKqS3rwB+H+wqBk8E/Oo+D/wXHzFR7C3G/L");
            WriteLiteral(@"vv4/auX3sFi1nt4ICyJVhingG6gsvC8lXi2Jf68M2U2+F7NEnT6xLqMFgMKvf1sOJJsGxsF1Xcjy3OJfzOfAMeExzCWNRtlQB/hKwpf80gUMk7KRFENEqReM75BcvXtSDwWDSfdtl1p1l5qEyeYR1jjVU4MRZ3zebUfXBa5C7DdS969VdamDMFDHGjDFT43lUSKsWjT/S0p+WUGfvz3IIoSpdjmPgPCuf2OFY0jH4O+SnmMdCG4buDUutqqV15tZl4ezY8omsi5RTVbSLTxeNP6UrUPNf+CW/2n1VS6ryRR7nsjgL5q3lN4bvgrWb8VNQU2gWbfxgKy1vN1aCkYLfGl7K+mcIPvGc8V1F4wdd0QQuq+U375zGFDcX9xqeInZkdtxc0ewAn75velPX75+eI96C/hT5VSC8pMW7Vqs1Ojw8nPvGFc0HA8EllODDreCiKLqS1haXafsmPEL0nHM7wJ03gj8aG67dEMZMpHwmdFarHsYYh7bHb968mQHp5on1s4CWug2sLMtOrGKHSDfF1Mo5Fivc2b6pa3e4c8rTVKbpfL42XV+vZ0dHRzXNscFfFWipm2CTySTOZt3yIbfqb0pXbtmX5UXdbrdT/6ifDji4zELdhIGvBLTUFTDBw/7v4aY+9/8gvirQVd2zKX6QPgVwU98M6N+lf0kC/V+p/zig/wP57SRxKDmuUAAAAABJRU5ErkJggg==""/><path class=""cls-4"" d=""M142.83,61.09c-13.44,0-23.89-9.22-23.89-26.43,0-20.36,15.13-26.43,22.89-26.43,9,0,13.29,2.38,14.45,2.76l-.46,12.15A14.74,14.74,0,0,0,146,19.91c-5.22,0-10.91,4.22-10.91,14.75s5.3,14.67,10.76,14.67c7.14,0,10.06-3,10.37-3l.46,12.9A45.67,45.67,0,0,1,142.83,61.09Z""/><use class=""cls-3"" transform=""translate(159.63 5)"" xlink:href=""#image""/><polygon class=""cls-4""");
            WriteLiteral(@" points=""164.34 60.24 164.34 9 197.21 9 197.21 20.52 179.78 20.52 179.78 28.29 195.91 28.29 195.91 39.81 179.78 39.81 179.78 48.26 197.91 48.26 197.91 60.24 164.34 60.24""/><use class=""cls-3"" transform=""translate(201.63 5)"" xlink:href=""#image-2""/><polygon class=""cls-4"" points=""206.04 60.24 206.04 9 221.72 9 221.72 48.26 237.54 48.26 237.54 60.24 206.04 60.24""/><use class=""cls-3"" transform=""translate(239.63 5)"" xlink:href=""#image-2""/><polygon class=""cls-4"" points=""243.99 60.24 243.99 9 259.66 9 259.66 48.26 275.49 48.26 275.49 60.24 243.99 60.24""/><image class=""cls-3"" width=""29"" height=""29"" transform=""translate(266.63)"" xlink:href=""data:image/png;base64,iVBOR");
            WriteLiteral(@"w0KGgoAAAANSUhEUgAAAB4AAAAeCAYAAAA7MK6iAAAACXBIWXMAAAsSAAALEgHS3X78AAAFaElEQVRIS8WWTW8byRGGn7d7hjO0yBXlldeJV/Dq4Jx49P//CT7qZgRCVms4Mm2LK1Hz2f3mQEqWbPljgSApYIBBT2Oequq3q0q2+X9Y8b0NNyZJ3/ruvxiBvrV/B7t5wpKlWELXdQKoqsqcwAknBjJgtj5814kHwXeA4fj4uGiaJnbdtNxLQ/TcyjkLIIRgXcqbWKaqaobpdJpOT09Hd");
            WriteLiteral(@"k58y4EvwDtoePHiRXFxcTEpiqIOfaj7oGlM48RlEe/tH8aUYtFPsps8ye04ju1isehfv349Pz4+vnaUlqQDDhIvqYFqf39/NmES63kdARyd18q1+i4YWABJ0i+//BLevXtXVOdVp8YbNI7ZV3MUWPrO/WqsM5M4RxwbHYGPVOQ3STopVIyPjo4qIN+cLld+tiQfHh5mPuwaADg+Pl6uabdmgi4tNJ1ONZ/PYx3rlnLRxTT5ANzW6mcaIxJoBj7Hfhfwnwp6qxhP5/P55PXr13NugflooObvl5a78fs7de2pp5RC4SIqqES0JbWaHfSK1mGxrbFn4HMpvHcI75PSEJj0+/2VYG7KV3Rf30sLzWYz2ZabdNPldp0PlrnXOrYzqJaYgs4tnwRxmuBiOp1WNwLAN9GtWx+DsAPSKiCXEmoshKpm9dcIe1KmclZ0iprPsM5DtepUWl0iGyfbc9uznHI1C7PUarVujUpfW/fmFB4kNWFblztrJUkphJCLorh08m+prwv0Qcv1KAvduTP+Fvr6U+7frP8HWlFNdDRhsRSsHCm/VF/Xh4wWsXuxljlix5xzqOt6uQR8U3/6ukAAJkiKiBKpHWJoFamIVVV9q9lwTbcBWWBL10qCq8hYoCjcAros6kPzYt6up3UBBDW59ZXHfKgun1q73bYkS8pITYpJSrAymCQFiQLTAW/I2srWJrDW6XRag8FglfPUF+naNIgx5lp1cvYcM7NdGS9LgKtIQGzSUNqw82Pl/Dg69oHucDgsacC/GdQlUKfTcVmWqUhFZTMBRpiJ0Iwm2bFKwk+YSHMg3EDazgpPU9Z2zvlRWZadRXp5JSg1CosWFy0sfn/r6wtotsmS8pMnT+pYxqnm8VzKp8AZDdwcyIh42yDX1PR");
            WriteLiteral(@"2nKVW6S0lpR55hz4ANSg5wwo6wBQhfkVqKz6CFndj3bdi+4wJwr6jwprXOVm+l0mvisZN6CT09Px3Ec26IoLoTeBvEvxBnkd6BLpNZ4BOytcLb6sJKgBf2JOTc6k/y70NuiKC7GcWx3XerLWn2T7sVi0bdte4U5TzlVKBSYjNUIzxGF7SjxaPsjFciN4dr4UsFvMP8kcxpCOCdwtVgs+tVq9UV3+qItHh0dTXLOe/T8nMnPZB1l9KvFY2AmPMEWu9YodkKSPwj/4ezfI/ENFasQwubs7Kzngbb44CDw7NmzCfBoHMd9JR1KOszWQcD7EGZZeQIQHHrIm4zWUv6Iy3c5dO/LsrwArt+8edPzvUHgc/jR0VFZXBXVGMe9TJ5bnhnPEI+cQwmgkAfMtdCVrKtAuCxSsRlnY3d2djZ8DQoPgOFT2pcs4+rpqqzaatJMmqoYiioUoUo5FQAxxDGPuRvLsZv2066ru/7w34fDCSeJb8xb8BUwfBoOAC1ZxvXROnZdF4dhr5jlMQBchSKX5Wasqirtn+2nHdD8wIj7zbkabh0Abudrwcvd2iuzA+2eHx7svwv+3O44Avw46HP7y+D/lt1ri/9L+w816nKij8RnrgAAAABJRU5ErkJggg==""/><path class=""cls-4"" d=""M287,12a8.26,8.26,0,0,1-16.49.75A8.26,8.26,0,0,1,287,12Zm-14.44.65a6.2,6.2,0,0,0,6.55,6,6.1,6.1,0,0,0,5.84-6.52,6.2,6.2,0,1,0-12.39.51Zm5.13,3.86-1.86.09-.35-7.88a22.06,22.06,0,0,1,3.07-.38,4.35,4.35,0,0,1,2.77.5,2,2,0,0,1,.9,1.65,2,2,0,0,1-1.57,1.94v.1c.79.21,1.21.81,1.5,1.86a6.8,6.8,0,0,0,.68,1.89l-2,.09a6.25,6.25,0,0,1-.73-1.89c-.18-.81-.68-1.18-1.71-1.1");
            // Closes the SVG, writes the fixed "Acquisition list" headline and opens the
            // experiment description table. The output stops just inside the cell where the
            // experiment name is inserted.
            WriteLiteral("3l-.88,0ZM277.53,12l.88,0c1-.05,1.84-.42,1.81-1.24s-.59-1.17-1.77-1.12a4.8,4.8,0,0,0-1,.14Z\"/></g></g></g></svg>\n\t\t\t</td>\n\t\t\t<td class=\"headline\">Acquisition list</td>\n\t\t</tr>\n\t</table>\n\t<table class=\"experiment_description\">\n\t\t<tr>\n\t\t\t<td class=\"experiment_description_label\">Experiment:</td>\n\t\t\t<td class=\"experiment_description_text\">");
#nullable restore
#line 22 "/src/SollaRix.Server/Pages/AcquisitionListPage.cshtml"
                                             // Write HTML-encodes the name, so characters such as
                                             // < or & in it show as text instead of becoming
                                             // markup. If Model.AcquisitionList is null, this
                                             // first access throws NullReferenceException before
                                             // anything below is written.
                                             Write(Model.AcquisitionList.ExperimentName);

#line default
#line hidden
#nullable disable
            // Closes the experiment row and opens the cell group row, leaving its value cell open
            // for the next write.
            WriteLiteral("</td>\n\t\t</tr>\n\t\t<tr>\n\t\t\t<td>Cell group:</td>\n\t\t\t<td class=\"experiment_description_text\">");
#nullable restore
#line 25 "/src/SollaRix.Server/Pages/AcquisitionListPage.cshtml"
                                                 // The cell group name is encoded in the same way as
                                                 // the experiment name.
                                                 Write(Model.AcquisitionList.CellGroupName);

#line default
#line hidden
#nullable disable
            // Opens the row that shows how many test cells the group has.
            WriteLiteral("</td>\n\t\t</tr>\n\t\t<tr>\n\t\t\t<td>Test cells:</td>\n\t\t\t<td class=\"experiment_description_text\">");
#nullable restore
#line 28 "/src/SollaRix.Server/Pages/AcquisitionListPage.cshtml"
                                                 // The count is written as a bare value, and the
                                                 // literal that follows adds the unit text. For
                                                 // example, NumberOfCells = 8 renders as "8 x
                                                 // PAT-Cell".
                                                 Write(Model.AcquisitionList.NumberOfCells);

#line default
#line hidden
#nullable disable
            // Closes the description table, writes the "Cell composition" heading and starts an
            // img tag in the left column. Its src and alt attributes are added by the calls that
            // follow.
            WriteLiteral(@" x PAT-Cell</td>
		</tr>
	</table>

	<p class=""component_header"">Cell composition:</p>

	<table class=""acquisition_list_composition_list"">
		<tr>
			<td class=""acquisition_list_pat_cell_explosion_column"">
				<img class=""acquisition_list_pat_cell_explosion""");
            // Begins the src attribute with two value parts: the fixed data URI prefix and the
            // model's picture data. Both are concatenated inside one pair of quotes.
            BeginWriteAttribute("src", " src=\"", 15320, "\"", 15380, 2);
            // This literal part declares the content as base64-encoded PNG, so
            // PatCellExplosionPicture has to hold base64 PNG bytes for the browser to show the
            // image.
            WriteAttributeValue("", 15326, "data:image/png;base64,", 15326, 22, true);
#nullable restore
#line 36 "/src/SollaRix.Server/Pages/AcquisitionListPage.cshtml"
// The false literal flag makes this model value HTML-encoded before it is placed inside the quoted
// attribute.
WriteAttributeValue("", 15348, Model.PatCellExplosionPicture, 15348, 32, false);

#line default
#line hidden
#nullable disable
            // Writes the closing quote of src. Every BeginWriteAttribute must be matched by
            // EndWriteAttribute before further output.
            EndWriteAttribute();
            // Starts an alt attribute with zero value parts, so with the following
            // EndWriteAttribute it renders as an empty alt="".
            BeginWriteAttribute("alt", " alt=\"", 15381, "\"", 15387, 0);
            EndWriteAttribute();
            // Closes the img tag and opens the nested table that lists the components beside the
            // picture.
            WriteLiteral(@"/>
			</td>
			<td>
				<table class=""acquisition_list_component_list"">
");
#nullable restore
#line 39 "/src/SollaRix.Server/Pages/AcquisitionListPage.cshtml"
					 // Components are shown sorted by Position in ascending order. OrderBy is
					 // stable, so components with equal positions keep their original order, and a
					 // null Components collection throws ArgumentNullException. An empty
					 // collection leaves the nested table with no rows.
					 foreach (var component in Model.AcquisitionList.Components.OrderBy(item => item.Position))
					{

#line default
#line hidden
#nullable disable
            // Opens one component row and the circled number cell.
            WriteLiteral("\t\t\t\t\t\t<tr>\n\t\t\t\t\t\t\t<td class=\"acquisition_list_component_number\"><div class=\"number_circle\">");
#nullable restore
#line 42 "/src/SollaRix.Server/Pages/AcquisitionListPage.cshtml"
                                                                                       // Adds one to Position for display, so a component
                                                                                       // at Position 0 is labelled 1 and one at Position 3
                                                                                       // is labelled 4.
                                                                                       Write(component.Position + 1);

#line default
#line hidden
#nullable disable
            // Closes the number cell and opens the name cell.
            WriteLiteral("</div></td>\n\t\t\t\t\t\t\t<td class=\"acquisition_list_component_name\">");
#nullable restore
#line 43 "/src/SollaRix.Server/Pages/AcquisitionListPage.cshtml"
                                                      // The component name is HTML-encoded.
                                                      Write(component.ComponentName);

#line default
#line hidden
#nullable disable
            // Opens the description cell.
            WriteLiteral("</td>\n\t\t\t\t\t\t\t<td class=\"acquisition_list_component_description\">");
#nullable restore
#line 44 "/src/SollaRix.Server/Pages/AcquisitionListPage.cshtml"
                                                             // The description is HTML-encoded.
                                                             Write(component.Description);

#line default
#line hidden
#nullable disable
            // Opens the match code cell.
            WriteLiteral("</td>\n\t\t\t\t\t\t\t<td class=\"acquisition_list_component_match_code\">");
#nullable restore
#line 45 "/src/SollaRix.Server/Pages/AcquisitionListPage.cshtml"
                                                        // The match code is HTML-encoded.
                                                        Write(component.MatchCode);

#line default
#line hidden
#nullable disable
            // Ends one component row; the loop repeats from the row opening for the next
            // component.
            WriteLiteral("</td>\n\t\t\t\t\t\t</tr>\n");
#nullable restore
#line 47 "/src/SollaRix.Server/Pages/AcquisitionListPage.cshtml"
					}

#line default
#line hidden
#nullable disable
            // Closes the component table and the composition layout, then opens the acquisition
            // table with its fixed header row for cell tag and the upper and lower electrode
            // weights. The tbody is left open so the loop below can fill it.
            WriteLiteral(@"				</table>
			</td>
		</tr>
	</table>



	<table class=""acquisition_list_acquisition_list"">
		<thead class=""acquisition_list_header"" >
			<tr>
				<th class=""acquisition_list_acquisition_separator""></th>
            	<th class=""acquisition_list_acquisition_header"">Cell Tag</th>
            	<th class=""acquisition_list_acquisition_separator""></th>
            	<th class=""acquisition_list_acquisition_header"">Upper Electrode Weight</th>
            	<th class=""acquisition_list_acquisition_separator""></th>
            	<th class=""acquisition_list_acquisition_header"">Lower Electrode Weight</th>
			</tr>
		</thead>
		<tbody>
");
#nullable restore
#line 65 "/src/SollaRix.Server/Pages/AcquisitionListPage.cshtml"
			// The running row number starts at 1. It is a local of ExecuteAsync, so numbering
			// restarts at 1 on every render.
			var count = 1;

#line default
#line hidden
#nullable disable
#nullable restore
#line 66 "/src/SollaRix.Server/Pages/AcquisitionListPage.cshtml"
             // Unlike the components, acquisition cells are not sorted; rows appear in the
             // collection's enumeration order. An empty collection yields a table that has a
             // header but no body rows.
             foreach (var acquisitionCell in Model.AcquisitionList.AcquisitionCells)
            {

#line default
#line hidden
#nullable disable
            // Opens one acquisition row and its first cell, which holds the row number.
            WriteLiteral("        \t\t\t<tr>\n        \t\t\t\t<td>");
#nullable restore
#line 68 "/src/SollaRix.Server/Pages/AcquisitionListPage.cshtml"
                        // The post-increment writes the current value and then advances count. The
                        // "000" format pads to at least three digits without cutting longer
                        // numbers: the first row shows "#001", the twelfth "#012", and the
                        // thousandth "#1000".
                        Write("#" + count++.ToString("000"));

#line default
#line hidden
#nullable disable
            // Opens the cell tag field.
            WriteLiteral("</td>\n        \t\t\t\t<td class=\"acquisition_list_acquisition_field\">");
#nullable restore
#line 69 "/src/SollaRix.Server/Pages/AcquisitionListPage.cshtml"
                                                           // The cell tag is HTML-encoded.
                                                           Write(acquisitionCell.CellTag);

#line default
#line hidden
#nullable disable
            // Writes a separator cell and opens the upper electrode weight field.
            WriteLiteral("</td>\n        \t\t\t\t<td class=\"acquisition_list_acquisition_separator\"></td>\n        \t\t\t\t<td class=\"acquisition_list_acquisition_field\">");
#nullable restore
#line 71 "/src/SollaRix.Server/Pages/AcquisitionListPage.cshtml"
                                                           // The weight is written through Write, which
                                                           // converts the value to text and HTML-encodes it. No
                                                           // unit or number format is applied here.
                                                           Write(acquisitionCell.UpperElectrodeWeight);

#line default
#line hidden
#nullable disable
            // Writes a separator cell and opens the lower electrode weight field.
            WriteLiteral("</td>\n        \t\t\t\t<td class=\"acquisition_list_acquisition_separator\"></td>\n        \t\t\t\t<td class=\"acquisition_list_acquisition_field\">");
#nullable restore
#line 73 "/src/SollaRix.Server/Pages/AcquisitionListPage.cshtml"
                                                           // The lower weight is converted and encoded in the
                                                           // same way as the upper weight.
                                                           Write(acquisitionCell.LowerElectrodeWeight);

#line default
#line hidden
#nullable disable
            // Ends the row with a trailing separator cell; the loop then continues with the next
            // acquisition cell.
            WriteLiteral("</td>\n        \t\t\t\t<td class=\"acquisition_list_acquisition_separator\"></td>\n        \t\t\t</tr>\n");
#nullable restore
#line 75 "/src/SollaRix.Server/Pages/AcquisitionListPage.cshtml"
			}

#line default
#line hidden
#nullable disable
            // Closes the tbody, the acquisition table and the outer div that were opened earlier.
            // This final write balances the markup begun in the first literals.
            WriteLiteral("\t\t</tbody>\n\n\t</table>\n</div>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Properties marked with this attribute are filled by the framework when the page is
        /// activated, before ExecuteAsync runs. Their private setters keep page code from replacing
        /// them.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        /// <summary>
        /// URL generation service, injected at activation in the same way as
        /// ModelExpressionProvider.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        /// <summary>
        /// View component invoker, injected at activation.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        /// <summary>
        /// JSON serialisation helper for views, injected at activation.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        /// <summary>
        /// HTML helper typed to this page's model class, so expression-based helpers can refer to
        /// model members.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<SollaRix.Server.Pages.AcquisitionListPage> Html { get; private set; }
        /// <summary>
        /// Casts the page context's view data to the typed dictionary for this model. If
        /// PageContext is null, the null-conditional gives null, and reading Model then throws
        /// NullReferenceException.
        /// </summary>
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.ViewDataDictionary<SollaRix.Server.Pages.AcquisitionListPage> ViewData => (global::Microsoft.AspNetCore.Mvc.ViewFeatures.ViewDataDictionary<SollaRix.Server.Pages.AcquisitionListPage>)PageContext?.ViewData;
        /// <summary>
        /// Every model value written in ExecuteAsync is read through this property, so
        /// AcquisitionList and PatCellExplosionPicture must be set on the model before the page
        /// renders.
        /// </summary>
        public SollaRix.Server.Pages.AcquisitionListPage Model => ViewData.Model;
    }
}
#pragma warning restore 1591
