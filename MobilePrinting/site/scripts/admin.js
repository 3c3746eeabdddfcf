// Client script of the admin panel. The "<ID>Id" variables and controlPrefix are written by the
// panel's code (Common.CreateJavaScriptControlName).
var controlPrefix = "";

function byId(id) { return document.getElementById(id); }

function SubmitForm() {
    document.forms[0].submit();
}

function SelectTab(num) {
    byId(hfTabNumId).value = "" + num;
    SubmitForm();
}

function UpdateDocumentCacheOption() {
    var check = typeof chkEnableDocumentCachingId != "undefined" ? byId(chkEnableDocumentCachingId) : null;
    var span = byId("spanDocumentCache");
    if (check && span) span.style.visibility = check.checked ? "visible" : "hidden";
}

function UpdateRepositoryOption() {
    var useLibrarian = byId(rdoUseLibrarianId).checked;
    byId(txtLibrarianFolderPathId).disabled = !useLibrarian;
    byId(txtLocalDocumentsPathId).disabled = useLibrarian;
    byId(divLibrarianFolderPathId).style.color = useLibrarian ? "black" : "gray";
    byId(divLocalDocumentsPathId).style.color = useLibrarian ? "gray" : "black";
}

function HideTextBoxes() {
    var pairs = [[lstPreviewHeightId, "previewHeightSpinner"], [lstPreviewWidthId, "previewWidthSpinner"]];
    for (var i = 0; i < pairs.length; i++) {
        var list = byId(pairs[i][0]);
        var spinner = byId(list.id.replace(/lstPreview(Height|Width)$/, pairs[i][1]));
        if (spinner) spinner.style.visibility = list.value == "AUTO" ? "hidden" : "visible";
    }
    UpdateRepositoryOption();
}

function UpdateClientPrintControlVisibility() {
    var enabled = byId(chkClientId).checked;
    byId(printClientListId).disabled = !enabled;
    byId(divClientPrintersId).style.display = enabled ? "" : "none";
}

function HiddenModelField(kind, model) {
    var fields = document.getElementsByName(controlPrefix + "$" + kind + "_" + model);
    return fields.length > 0 ? fields[0] : null;
}

function StoreCompatibleModels() {
    var list = byId(lstCompatibleModelsId);
    if (list.selectedIndex < 0) return;
    var model = list.options[list.selectedIndex].value;
    var allow = HiddenModelField("compatible", model), never = HiddenModelField("incompatible", model);
    if (allow) allow.value = byId(txtAllowModelsId).value;
    if (never) never.value = byId(txtNeverAllowModelsId).value;
}

function OnCompatibleModelChange() {
    var list = byId(lstCompatibleModelsId);
    var model = list.selectedIndex < 0 ? "" : list.options[list.selectedIndex].value;
    var allow = HiddenModelField("compatible", model), never = HiddenModelField("incompatible", model);
    byId(txtAllowModelsId).value = allow ? allow.value : "";
    byId(txtNeverAllowModelsId).value = never ? never.value : "";
}

// A client model that is enabled joins the compatible-model list; one that is disabled leaves it.
function OnSelectAvailableModel(checkbox, model, allowId, neverId) {
    var list = byId(lstCompatibleModelsId);
    var index = -1;
    for (var i = 0; i < list.options.length; i++)
        if (list.options[i].value == model) index = i;
    if (checkbox.checked && index < 0) {
        list.options[list.options.length] = new Option(model, model);
        if (list.options.length == 1) { list.selectedIndex = 0; OnCompatibleModelChange(); }
    } else if (!checkbox.checked && index >= 0) {
        list.remove(index);
        OnCompatibleModelChange();
    }
    byId(allowId).disabled = byId(neverId).disabled = list.options.length == 0;
}
