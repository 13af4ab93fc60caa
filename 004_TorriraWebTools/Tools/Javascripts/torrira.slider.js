// Turns each <div class="torrira.slider"> written by the slider tool into a range input
// named after its slidername attribute.
(function () {
    function init() {
        var divs = document.getElementsByTagName("div");
        for (var i = 0; i < divs.length; i++) {
            var div = divs[i];
            if (div.className !== "torrira.slider" || div.getAttribute("data-ready")) continue;
            var input = document.createElement("input");
            input.type = "range";
            input.name = div.getAttribute("slidername");
            input.min = div.getAttribute("min");
            input.max = div.getAttribute("max");
            var steps = parseInt(div.getAttribute("steps"), 10);
            if (steps > 0) input.step = (input.max - input.min) / steps;
            if (div.getAttribute("enableDefaultValue") === "true") input.value = div.getAttribute("startvalue");
            if (div.getAttribute("orientation") === "vertical") input.setAttribute("orient", "vertical");
            div.appendChild(input);
            div.setAttribute("data-ready", "1");
        }
    }
    if (document.readyState === "loading") document.addEventListener("DOMContentLoaded", init);
    else init();
})();
