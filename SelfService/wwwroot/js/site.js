// The functions the kiosk's pages call through JS interop.
(function () {
    window.showProgress = () => document.getElementById("progress")?.classList.add("progress-overlay--visible");
    window.hideProgress = () => document.getElementById("progress")?.classList.remove("progress-overlay--visible");

    window.SetFocusToElement = (id) => document.getElementById(id)?.focus();

    window.blazorCulture = {
        get: () => window.localStorage["BlazorCulture"],
        set: (value) => window.localStorage["BlazorCulture"] = value
    };

    window.selectLanguage = (language) => {
        const selected = document.getElementsByClassName("selected-language");
        if (selected.length > 0) {
            selected[0].classList.remove("selected-language");
        }
        const el = document.getElementById(language);
        if (el) {
            el.classList.add("selected-language");
        }
    };

    // On-screen keyboard: the keys type into the input it was shown for; each key raises the
    // input's "input" event, so the page's binding sees the text.
    const rows = ["1 2 3 4 5 6 7 8 9 0 {bksp}", "q w e r t y u i o p", "a s d f g h j k l @", "z x c v b n m . - _", "{space} {close}"];
    window.keyboard = { input: { default: "" }, target: null };

    function type(key) {
        const input = window.keyboard.target;
        if (key === "{close}") { return window.hideKeyboard(); }
        if (!input) { return; }
        input.value = key === "{bksp}" ? input.value.slice(0, -1) : input.value + (key === "{space}" ? " " : key);
        window.keyboard.input[input.id] = input.value;
        input.dispatchEvent(new Event("input", { bubbles: true }));
    }

    window.showKeyboard = (inputId) => {
        const board = document.getElementById("keyboard");
        if (!board) { return; }
        if (!board.hasChildNodes()) {
            rows.forEach(row => {
                const line = board.appendChild(document.createElement("div"));
                row.split(" ").forEach(key => {
                    const button = line.appendChild(document.createElement("button"));
                    button.className = "keyboard__key";
                    button.textContent = { "{bksp}": "⌫", "{space}": "␣", "{close}": "✕" }[key] || key;
                    button.addEventListener("mousedown", e => { e.preventDefault(); type(key); });
                });
            });
        }
        window.keyboard.target = document.getElementById(inputId);
        window.keyboard.target?.focus();
        board.classList.add("keyboard--visible");
        // Room at the page's bottom as tall as the keyboard, so what lies above it can be scrolled to.
        document.body.style.paddingBottom = board.offsetHeight + "px";
    };

    window.hideKeyboard = () => {
        document.getElementById("keyboard")?.classList.remove("keyboard--visible");
        window.keyboard.target = null;
        document.body.style.paddingBottom = "";
    };

    // Hands the text typed on the keyboard to the bound inputs.
    window.updateInputs = () => {
        Object.keys(window.keyboard.input).forEach(id => {
            const input = document.getElementById(id);
            if (input && input.value !== window.keyboard.input[id]) {
                input.value = window.keyboard.input[id];
                input.dispatchEvent(new Event("input", { bubbles: true }));
            }
        });
    };

    window.initAccordion = () => {
        setTimeout(() => {
            document.querySelectorAll(".accordion").forEach(function (accordion) {
                const heading = accordion.querySelector("span");
                const accordionContentWrap = accordion.querySelector(".accordion__content-wrap");
                accordionContentWrap.style.height = 0;
                heading.addEventListener("click", function () {
                    const active = this.parentNode.classList.toggle("accordion__active");
                    accordionContentWrap.style.height = active ? "100%" : "0px";
                });
            });
        }, 500);
    };
})();
