using System;
using System.IO;
using LanleTia.Support;
using Xunit;

namespace LanleTia.Tests
{
    public class AppDataTests
    {
        [Fact]
        public void CommandLineSwitchesAreReadAsTogglesAndAbsentOnesAreNull()
        {
            AppData appData = new AppData(null, new[] { "/FullScreen", "/AllowPrinterSelection=false", "/DisablePrintQuantity=on", "/Folder=\"C:\\Labels\"", "/Title=maybe" });

            Assert.True(appData.GetCommandLineToggle("fullscreen"));
            Assert.False(appData.GetCommandLineToggle("AllowPrinterSelection"));
            Assert.True(appData.GetCommandLineToggle("DisablePrintQuantity"));
            Assert.Null(appData.GetCommandLineToggle("Title"));
            Assert.Null(appData.GetCommandLineToggle("ShowToolbar"));
        }

        [Fact]
        public void SavedSettingsAndLibrariesComeBackAndACancelledSaveWritesNothing()
        {
            string file = Path.Combine(Path.GetTempPath(), "LanleTiaTests", Guid.NewGuid() + ".xml");
            AppData appData = new AppData(file, null);
            appData.ZoomLevel = 375;
            appData.ShowNavigationTree = false;
            appData.ClickPrintMethod = AppData.ClickMethod.DoubleClick;
            appData.MRU = new[] { "/labels/a.btw" };
            PrintSiteData library = new PrintSiteData { Location = "/labels", FilterString = "Ship*" };
            library.ValidVisibleUsers.Add(new UserAccountInfo("shipping", "S-1-5-21-1-2-3-1001"));
            appData.PublicLibraries.PrintSiteDataCollection.Add(library);
            appData.LibrarySortOrder.Add(library.Id);
            appData.Save();

            AppData loaded = new AppData(file, null);
            Assert.Equal(375, loaded.ZoomLevel);
            Assert.False(loaded.ShowNavigationTree);
            Assert.Equal(AppData.ClickMethod.DoubleClick, loaded.ClickPrintMethod);
            Assert.Equal(new[] { "/labels/a.btw" }, loaded.MRU);
            Assert.Equal(new[] { library.Id }, loaded.LibrarySortOrder);
            PrintSiteData loadedLibrary = Assert.Single(loaded.PublicLibraries.PrintSiteDataCollection);
            Assert.Equal(library.Id, loadedLibrary.Id);
            Assert.Equal("/labels", loadedLibrary.Location);
            Assert.Equal("Ship*", loadedLibrary.FilterString);
            Assert.Equal("S-1-5-21-1-2-3-1001", Assert.Single(loadedLibrary.ValidVisibleUsers).SID);

            loaded.ZoomLevel = 125;
            loaded.SettingsSaving += (sender, e) => e.Cancel = true;
            loaded.Save();
            Assert.Equal(375, new AppData(file, null).ZoomLevel);
        }
    }
}
