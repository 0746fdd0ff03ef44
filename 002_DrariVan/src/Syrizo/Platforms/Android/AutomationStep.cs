/*
 * Lists the automation steps from Idle to Done; the order here sets their numeric values.
 */
namespace Syrizo.Platforms.Android;

public enum AutomationStep
{
    Idle,
    Login,
    MainForSR,
    SRDialog1,
    SRDialog2,
    MainForContractor,
    ContractorDialog,
    MainForLibrary,
    FilePicker,
    FilePickerNavigating,
	MainForCategory,
	CategoryDialog,
    MainForAnalyze,
    Done
}
