// Client script of the labeling page: the starting position selector and the print options.
// The "<ID>Id" variables and totalLabels are written by the panels' code.
function byId(id) { return document.getElementById(id); }

function StartingPositionInput() {
    var inputs = document.getElementsByTagName("input");
    for (var i = 0; i < inputs.length; i++)
        if (/startingPositionSpinner$/.test(inputs[i].name)) return inputs[i];
    return null;
}

function UpdateSelectedCell(n) {
    var input = StartingPositionInput();
    if (input) { input.value = n; var raw = byId(input.id + "_Raw"); if (raw) raw.value = n; }
    UpdateStartingPositionPostPrint();
}

function HighlightCell(cell, on) {
    cell.style.outline = on ? "2px solid #36c" : "";
}

// Greys the labels before the starting position, as the panel draws them.
function UpdateStartingPositionPostPrint() {
    var input = StartingPositionInput();
    if (!input || typeof totalLabels == "undefined") return;
    var start = parseInt(input.value, 10) || 1;
    var cells = document.querySelectorAll("table[id$='tblStartingPositionSelector'] td");
    for (var i = 0; i < cells.length; i++) {
        var n = parseInt(cells[i].textContent, 10);
        cells[i].style.backgroundColor = n < start ? "#888888" : "#FFFFFF";
    }
}

function OnPrinterQueueChange() {
}

// Fills the port list; the ports of a print client on this computer join it when the client is present.
function OnGetClientPorts(newTcpText, selected, showNewTcp, comEnabled, lptEnabled) {
    var list = document.querySelector("select[id$='_printerPortList']");
    if (!list) return;
    if (showNewTcp) list.options[list.options.length] = new Option(newTcpText, "newtcp");
    for (var i = 0; i < list.options.length; i++)
        if (list.options[i].value == selected) list.selectedIndex = i;
}

// The print client's printers ("name,driver" lines) are posted once so that the page lists them.
function PostClientPrinters() {
    var client = PrintClient();
    if (!client || typeof client.GetPrinterAndModelNames == "undefined" || sessionStorage.getItem("wpsClientPrinters")) return;
    byId("clientPrinters").value = client.GetPrinterAndModelNames();
    sessionStorage.setItem("wpsClientPrinters", "posted");
    document.forms[0].submit();
}

window.onload = function () {
    if (typeof OnPageGetClientPorts == "function") OnPageGetClientPorts();
    PostClientPrinters();
};

// The print client embedded by the page (ActiveX object or Java applet), if the browser runs one.
function PrintClient() {
    return byId("BarTenderPrintClientWPS.Printers") || byId("BarTenderPrintClient");
}

// Hands a print file that the server made to the print client, which sends it to the client
// printer or port. The print client's own interface is not part of this project: a client that
// offers PrintFile(url, printer, port) gets the file; otherwise it stays available through the
// page's link.
function PrintFileToClient(url, printer, port) {
    var client = PrintClient();
    if (client && typeof client.PrintFile != "undefined")
        client.PrintFile(new URL(url, location.href).href, printer, port);
}
