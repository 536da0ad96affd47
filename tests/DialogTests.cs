/*
 * Drives the plug-in's dialogs end to end against the stub OneNote store. Each test queues one
 * step for each form it expects to appear, calls a plug-in entry point through Send, and then
 * checks the store file, the saved settings and the messages collected in Seen. Menu id 3 inserts
 * into an existing page, 2 into a new page and 4 opens the options.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;
using static Session;

public class DialogTests
{
    [Fact]
    public void Insert_into_existing_page_appends_to_the_picked_page()
    {
        using (Session s = new Session())
        {
            // Specs is a section rather than a page, so this pick is refused with "Page Not
            // Selected" and a second step is needed to pick a real page.
            s.Steps.Enqueue(f => { Pick(f, "Specs"); Click(f, "Ok"); });
            s.Steps.Enqueue(f => { Pick(f, "Settings screen"); Click(f, "Ok"); });
            s.Send(o => o.SelectOutputMenuItem("3"));

            XElement page = s.Named("Page", "Settings screen");
            Assert.True(HoldsCapture(page.Elements().Last()));
            // Inserting also navigates to the page, so the viewed mark moves off the page that
            // held it before.
            Assert.Equal("true", (string)page.Attribute("isCurrentlyViewed"));
            Assert.Null(s.Named("Page", "Weekly review").Attribute("isCurrentlyViewed"));
            Assert.Equal(new[] { "Page Not Selected", "Capture successfully sent to Settings screen" }, s.Seen);

            // A cancelled pick must leave the store byte-for-byte unchanged and show no message.
            string before = File.ReadAllText(s.Store);
            s.Steps.Enqueue(f => Click(f, "Cancel"));
            s.Send(o => o.SelectOutputMenuItem("3"));

            Assert.Equal(before, File.ReadAllText(s.Store));
            Assert.Equal(2, s.Seen.Count);
        }
    }

    [Fact]
    public void Insert_into_new_page_can_keep_its_section()
    {
        using (Session s = new Session())
        {
            // Checking the box saves AlwaysInSection, SectionName and SectionId, which is why the
            // second insert below gets no section picker and only a title step.
            s.Steps.Enqueue(f => { Pick(f, "Recipes"); Check(f, "Always insert captures in this section"); Click(f, "Ok"); });
            s.Steps.Enqueue(f => { Type(f, "Soup ideas"); Click(f, "Ok"); });
            s.Send(o => o.SelectOutputMenuItem("2"));

            XElement recipes = s.Named("Section", "Recipes");
            Assert.True(HoldsCapture(recipes.Elements(one + "Page").Single(p => (string)p.Attribute("name") == "Soup ideas").Element(one + "Image")));
            Assert.Equal("True", (string)s.Settings.Element("AlwaysInSection"));
            Assert.Equal("Recipes", (string)s.Settings.Element("SectionName"));
            Assert.Equal((string)recipes.Attribute("ID"), (string)s.Settings.Element("SectionId"));

            s.Steps.Enqueue(f => { Type(f, "Stew"); Click(f, "Ok"); });
            s.Send(o => o.SelectOutputMenuItem("2"));

            Assert.True(HoldsCapture(s.Named("Section", "Recipes").Elements(one + "Page").Single(p => (string)p.Attribute("name") == "Stew").Element(one + "Image")));
            Assert.Equal(new[] { "Capture successfully sent to Soup ideas", "Capture successfully sent to Stew" }, s.Seen);
        }
    }

    [Fact]
    public void Insert_into_new_page_creates_nothing_for_a_gone_section_or_a_cancelled_title()
    {
        using (Session s = new Session())
        {
            string before = File.ReadAllText(s.Store);
            // The arguments are the section name, the section ID and the modes to set; "{gone}"
            // matches no section in the store, so the insert fails with "Error Inserting Image"
            // after the title is typed.
            s.WriteSettings("Recipes", "{gone}", "InsertInNewPage", "AlwaysInSection");
            s.Steps.Enqueue(f => { Type(f, "Lost"); Click(f, "Ok"); });
            s.Send(o => o.SelectOutputMenuItem("2"));

            s.WriteSettings("Recipes", (string)s.Named("Section", "Recipes").Attribute("ID"), "InsertInNewPage", "AlwaysInSection");
            // A valid section but a cancelled title creates no page and shows no message, so the
            // store ends unchanged and Seen holds a single entry.
            s.Steps.Enqueue(f => Click(f, "Cancel"));
            s.Send(o => o.SelectOutputMenuItem("2"));

            Assert.Equal(before, File.ReadAllText(s.Store));
            Assert.Equal(new[] { "Error Inserting Image" }, s.Seen);
        }
    }

    [Fact]
    public void An_error_from_OneNote_in_the_tree_form_shows_its_own_message()
    {
        using (Session s = new Session())
        {
            s.Steps.Enqueue(f =>
            {
                // The section is removed from the store after the tree was built, so it can still
                // be picked, but creating the page in it fails.
                XDocument notebooks = s.Notebooks;
                notebooks.Descendants(one + "Section").Single(e => (string)e.Attribute("name") == "Specs").Remove();
                notebooks.Save(s.Store);
                Pick(f, "Specs");
                Click(f, "Ok");
            });
            s.Steps.Enqueue(f => { Type(f, "Orphan"); Click(f, "Ok"); });
            s.Steps.Enqueue(f => Click(f, "Cancel"));
            s.Send(o => o.SelectOutputMenuItem("2"));

            // The failure shows the plug-in's own message for a missing section, not the generic
            // error, and no page named Orphan is left behind.
            Assert.Equal(new[] { "Section Does Not Exist" }, s.Seen);
            Assert.DoesNotContain(s.Notebooks.Descendants(one + "Page"), p => (string)p.Attribute("name") == "Orphan");
        }
    }

    [Fact]
    public void Options_save_the_mode_and_the_picked_section()
    {
        using (Session s = new Session())
        {
            s.WriteSettings("", "", "InsertInUnfiled");
            bool shownUnfiled = false;
            bool sectionEnabled = false;
            string picked = null;
            s.Steps.Enqueue(f =>
            {
                // The stored mode is shown on opening; switching to "Create new page" must enable
                // both the section checkbox and the browse button.
                shownUnfiled = ((RadioButton)Find(f, "Into unfiled notes")).Checked;
                Check(f, "Create new page");
                sectionEnabled = Find(f, "Always in this section").Enabled && Find(f, "...").Enabled;
                Click(f, "...");
            });
            s.Steps.Enqueue(f => { Pick(f, "Garden"); Click(f, "Ok"); });
            s.Steps.Enqueue(f =>
            {
                // After browsing, the picked section's name appears in the first text box of the
                // options form.
                picked = All(f).OfType<TextBox>().First().Text;
                Check(f, "Always in this section");
                Click(f, "OK");
            });
            s.Send(o => o.SelectOutputMenuItem("4"));

            Assert.True(shownUnfiled);
            Assert.True(sectionEnabled);
            Assert.Equal("Garden", picked);
            Assert.Empty(s.Seen);
            Assert.Equal("True", (string)s.Settings.Element("InsertInNewPage"));
            Assert.Equal("False", (string)s.Settings.Element("InsertInUnfiled"));
            Assert.Equal("True", (string)s.Settings.Element("AlwaysInSection"));
            Assert.Equal("Garden", (string)s.Settings.Element("SectionName"));
            Assert.Equal((string)s.Named("Section", "Garden").Attribute("ID"), (string)s.Settings.Element("SectionId"));
        }
    }

    [Fact]
    public void Options_ask_for_a_section_and_cancel_writes_nothing()
    {
        using (Session s = new Session())
        {
            string before = File.ReadAllText(s.SettingsFile);
            // Asking to always use a section while none is chosen gives an error on OK, and the
            // following Cancel must leave the settings file unchanged.
            s.Steps.Enqueue(f => { Check(f, "Create new page"); Check(f, "Always in this section"); Click(f, "OK"); });
            s.Steps.Enqueue(f => Click(f, "Cancel"));
            s.Send(o => o.ShowPackageOptionsUI());

            Assert.Equal(new[] { "OneNote 2007 Output Error" }, s.Seen);
            Assert.Equal(before, File.ReadAllText(s.SettingsFile));
        }
    }

    [Fact]
    public void Output_follows_the_stored_mode()
    {
        using (Session s = new Session())
        {
            foreach (string mode in new[] { "InsertAtCursor", "InsertInUnfiled" })
            {
                // These two modes open no dialog, so no steps are queued; the messages name the
                // viewed page and the Unfiled Notes.
                s.WriteSettings("", "", mode);
                s.Send(o => o.Output());
            }
            List<bool> alwaysHereShown = new List<bool>();
            foreach (string mode in new[] { "InsertInNewPage", "PromptForPage" })
            {
                s.WriteSettings("", "", mode);
                // The "always insert" box is shown only in new-page mode and is hidden when the
                // user is asked for an existing page.
                s.Steps.Enqueue(f => { alwaysHereShown.Add(Find(f, "Always insert captures in this section").Visible); Click(f, "Cancel"); });
                s.Send(o => o.Output());
            }

            Assert.Equal(new[] { "Capture successfully sent to Weekly review", "Capture successfully sent to Unfiled Notes" }, s.Seen);
            Assert.Equal(new[] { true, false }, alwaysHereShown);
        }
    }
}
