using System.Collections.Generic;
using System.IO;
using System.Xml;
using Xunit;

namespace MobilePrinting.Tests
{
    /// <summary>The site's life and the template browser.</summary>
    public class SiteTests
    {
        [Fact]
        public void SessionStartWritesDefaultConfigAndTheLicenceCheckShowsTheErrorPage()
        {
            // Each test builds its own site and disposes it, so config and documents written by
            // one test never reach another.
            using (Site site = new Site())
            {
                // No licence bypass here, so the very first request starts a session and is
                // redirected.
                Page first = site.NewBrowser().Get("/Default.aspx");

                Assert.Equal(302, first.Status);
                Assert.Contains("Error.aspx?showLink=false", first.Location);
                XmlDocument config = new XmlDocument();
                config.Load(Path.Combine(site.Root, "config.xml"));
                // Session start writes config.xml with three engine processes by default; the
                // admin test later saves 2 over it.
                Assert.Equal("3", config.SelectSingleNode("//NUM_BT_PROCESSES").InnerText);
                // A new browser means a new session, so the error page must render on its own
                // without state from the redirected request.
                Page error = site.NewBrowser().Get("/Error.aspx?showLink=false");
                Assert.Contains(Resources.resource.Error_BarTender_UnableToRun, error.Body);
            }
        }

        [Fact]
        public void TemplateBrowserListsSearchesAndFindsNothing()
        {
            using (Site site = new Site())
            {
                // Without this the licence check redirects every page to Error.aspx, as the test
                // above shows.
                site.BehindTheCheck();
                Browser browser = site.NewBrowser();

                Page all = browser.Get("/Default.aspx");
                Assert.Contains("LabelingPage.aspx?Name=Product%20Label", all.Body);
                Assert.Contains("LabelingPage.aspx?Name=Shipping%20Label", all.Body);
                // The rand query value changes per render, so only the prefix up to it is
                // compared.
                Assert.Contains("src=\"../Thumbnails/file_Shipping%20Label.png?rand=", all.Body);
                // The link is escaped (%20) but the file itself has a plain space in its name;
                // both forms must reach the same thumbnail.
                Assert.Equal(200, browser.Get("/Thumbnails/file_Shipping Label.png").Status);

                // A posted search is keyed by the text box's full control name, including the
                // panel prefix.
                Page found = browser.Submit(all, new Dictionary<string, string> { { "documentSelectionPanel$txtSearch", "ship" } });
                Assert.Contains("Name=Shipping%20Label", found.Body);
                Assert.DoesNotContain("Name=Product%20Label", found.Body);

                // The same search also works from the query string, without a postback.
                Page none = browser.Get("/Default.aspx?search=nothing");
                Assert.Contains(string.Format(Resources.resource.NoFormatsFound, "nothing"), none.Body);

                // Two pages of formats: a search from the second page shows its one match.
                for (int i = 1; i <= 10; i++)
                    File.Copy(Path.Combine(site.Root, "Documents", "Product Label.btw"), Path.Combine(site.Root, "Documents", "Product Label " + i + ".btw"));
                // Ten copies of Product Label push the list onto a second page, so page and search
                // must combine rather than the page number hiding the only match.
                Assert.Contains("Name=Shipping%20Label", browser.Get("/Default.aspx?page=2&search=ship").Body);
            }
        }

        [Fact]
        public void PostedSearchThatMatchesNothingShowsTheMessage()
        {
            using (Site site = new Site())
            {
                site.BehindTheCheck();
                Browser browser = site.NewBrowser();

                // A post that matches nothing must still return 200 with the message, not a
                // redirect or an error.
                Page none = browser.Submit(browser.Get("/Default.aspx"), new Dictionary<string, string> { { "documentSelectionPanel$txtSearch", "zzz" } });
                Assert.Equal(200, none.Status);
                Assert.Contains(string.Format(Resources.resource.NoFormatsFound, "zzz"), none.Body);

                // The no-match page must still carry a working form, so a second search can be
                // posted from it.
                Page found = browser.Submit(none, new Dictionary<string, string> { { "documentSelectionPanel$txtSearch", "ship" } });
                Assert.Contains("Name=Shipping%20Label", found.Body);
                Assert.DoesNotContain("Name=Product%20Label", found.Body);
            }
        }

    }

    /// <summary>The administration and the language it chooses (a class of its own).</summary>
    public class AdminTests
    {
        [Fact]
        public void AdminSavesTheEngineCountAcrossTabsWhileHoldingTheLock()
        {
            using (Site site = new Site())
            {
                site.BehindTheCheck();
                // Two browsers are two sessions; only the first to open Admin.aspx gets the lock.
                Browser first = site.NewBrowser();
                Browser second = site.NewBrowser();

                Page admin = first.Get("/Admin.aspx");
                // While the first session holds the lock, the second is shown the locked message
                // instead of the panel.
                Page refused = second.Get("/Admin.aspx");
                Assert.Contains(Resources.resource.AdminLocked, refused.Body);
                // Changing the tab through hfTabNum is itself a postback; the spinner value posted
                // with it has to survive until Save.
                Page printing = first.Submit(admin, new Dictionary<string, string> {
                    { "adminPanel$btProcessSpinner", "2" }, { "adminPanel$hfTabNum", "2" } });
                // Printer fields are named server_ or client_ plus the printer or model name,
                // spaces included.
                Assert.Contains("name=\"adminPanel$server_Label Printer\"", printing.Body);
                Assert.Contains("name=\"adminPanel$client_Label Printer Model\"", printing.Body);
                // A client model turned off and on again comes back into the compatible-model list
                // through the client script only.
                Page modelOff = first.Submit(printing, new Dictionary<string, string> { { "adminPanel$client_Office Laser", null } });
                // The test browser runs no client script, so the compatible-model list is posted
                // by hand together with Save.
                Page saved = first.Submit(modelOff, new Dictionary<string, string> {
                    { "adminPanel$client_Office Laser", "on" }, { "adminPanel$lstCompatibleModels", "Office Laser" }, { "adminPanel$btnLeaveSave", "Save" } });

                // A successful save redirects away from the admin page.
                Assert.Equal(302, saved.Status);
                XmlDocument config = new XmlDocument();
                config.Load(Path.Combine(site.Root, "config.xml"));
                // The value posted two requests before Save is the one written, so tab changes
                // keep the edited count.
                Assert.Equal("2", config.SelectSingleNode("//NUM_BT_PROCESSES").InnerText);
                // Saving releases the lock, so the second session now gets the panel.
                Assert.DoesNotContain("divLockedError", second.Get("/Admin.aspx").Body);
            }
        }

        [Fact]
        public void LanguageChosenInAdminIsUsedByThePages()
        {
            using (Site site = new Site())
            {
                site.BehindTheCheck();
                Browser browser = site.NewBrowser();

                Page admin = browser.Get("/Admin.aspx");
                Assert.Contains("<option value=\"de\">", admin.Body);
                // The culture is saved to config, not to this session.
                browser.Submit(admin, new Dictionary<string, string> {
                    { "adminPanel$lstCulture", "de" }, { "adminPanel$btnLeaveSave", "Save" } });

                // A new session picks up the saved language, so the choice applies site-wide.
                Assert.Contains("Etikettenformat", site.NewBrowser().Get("/Default.aspx").Body);
            }
        }
    }
}
