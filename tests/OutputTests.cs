/*
 * Drives the OneNote 2007 output plug-in end to end through Session. Each test opens a fresh
 * session over a copy of the sample notebooks and may edit that copy or the settings before saving
 * them back. It then triggers a send, reloads the notebooks, and checks where the red 40 by 30
 * capture landed and what Session recorded in Seen. Seen holds the titles of dialogs Drive closed
 * and, for toasters, the title plus the last label, so a one-entry list also shows that no error
 * box appeared.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Xunit;
using static Session;

public class OutputTests
{
    /// <summary>
    /// objectID of the OE that the insert-at-cursor test looks up; the new OE must be its immediate
    /// next sibling.
    /// </summary>
    private const string CursorOE = "{1D7E0A50-1111-4C3B-8E2A-0000000000D4}{1}{B0}";

    [Fact]
    public void Menu_lists_the_five_items()
    {
        using (Session s = new Session())
        {
            XElement menu = XElement.Parse(s.Output.GetOutputMenuData());
            // Compares the whole id sequence, so both count and order matter: exactly five
            // menuitem elements, numbered 0 to 4.
            Assert.Equal(new[] { "0", "1", "2", "3", "4" }, menu.Elements("menuitem").Select(m => (string)m.Attribute("id")));
        }
    }

    [Fact]
    public void Insert_at_cursor_puts_the_image_in_a_new_OE_after_the_cursor()
    {
        using (Session s = new Session())
        {
            // Menu item 0 sends to the cursor's page, as the toaster naming Weekly review
            // confirms; item 1 below targets Unfiled Notes.
            s.Send(o => o.SelectOutputMenuItem("0"));

            // Named reloads Store, so this reads what the plug-in saved rather than an earlier
            // snapshot.
            XElement cursor = s.Named("Page", "Weekly review").Descendants(one + "OE").Single(e => (string)e.Attribute("objectID") == CursorOE);
            XElement next = cursor.ElementsAfterSelf().First();
            Assert.Equal(one + "OE", next.Name);
            Assert.True(HoldsCapture(next.Element(one + "Image")));
            Assert.Equal(new[] { "Capture successfully sent to Weekly review" }, s.Seen);
        }
    }

    [Fact]
    public void Insert_into_unfiled_notes_makes_a_new_page_there()
    {
        using (Session s = new Session())
        {
            s.Send(o => o.SelectOutputMenuItem("1"));

            // The capture's page is expected to be the section's last; the name check rules out
            // the page called Phone numbers.
            XElement page = s.Named("Section", "Unfiled Notes").Elements(one + "Page").Last();
            Assert.NotEqual("Phone numbers", (string)page.Attribute("name"));
            Assert.True(HoldsCapture(page.Element(one + "Image")));
            Assert.Equal(new[] { "Capture successfully sent to Unfiled Notes" }, s.Seen);
        }
    }

    [Fact]
    public void Without_a_notebooks_file_the_send_shows_the_generic_error()
    {
        using (Session s = new Session())
        {
            // No steps are queued, so Drive records the error box's title and closes it; the store
            // must still be absent afterwards, so the failed send writes no file.
            File.Delete(s.Store);

            s.Send(o => o.SelectOutputMenuItem("0"));

            Assert.Equal(new[] { "An Error Has Occurred" }, s.Seen);
            Assert.False(File.Exists(s.Store));
        }
    }

    [Fact]
    public void Cursor_in_the_title_puts_the_image_at_the_end_of_the_page()
    {
        using (Session s = new Session())
        {
            XDocument notebooks = s.Notebooks;
            // Clearing every selected attribute first leaves the title's first text run as the
            // only selection, so the cursor is in the title.
            notebooks.Descendants().Attributes("selected").Remove();
            notebooks.Descendants(one + "Title").Descendants(one + "T").First().SetAttributeValue("selected", "all");
            notebooks.Save(s.Store);

            s.Send(o => o.SelectOutputMenuItem("0"));

            XElement page = s.Named("Page", "Weekly review");
            // The capture must be the page's last child, coming after every outline.
            Assert.True(HoldsCapture(page.Elements().Last()));
            Assert.Equal(4, page.Descendants(one + "OE").Count());
            Assert.Equal(new[] { "Capture successfully sent to Weekly review" }, s.Seen);
        }
    }

    [Fact]
    public void Insert_at_a_selected_image_places_the_capture_at_its_position_in_a_comma_locale()
    {
        using (Session s = new Session())
        {
            XDocument notebooks = s.Notebooks;
            // The added image becomes the only selected element; its Position is written with a
            // dot while the send runs under de-DE, where the comma is the decimal separator.
            notebooks.Descendants().Attributes("selected").Remove();
            notebooks.Descendants(one + "Page").Single(p => (string)p.Attribute("name") == "Weekly review")
                .Add(new XElement(one + "Image", new XAttribute("selected", "all"),
                    new XElement(one + "Position", new XAttribute("x", "36.5"), new XAttribute("y", "120.25")),
                    new XElement(one + "Size", new XAttribute("width", "10.0"), new XAttribute("height", "10.0"))));
            notebooks.Save(s.Store);

            InGerman(() => s.Send(o => o.SelectOutputMenuItem("0")));

            Assert.Equal(new[] { "Capture successfully sent to Weekly review" }, s.Seen);
            XElement image = s.Named("Page", "Weekly review").Elements(one + "Image").Last();
            Assert.True(HoldsCapture(image));
            // Reading back exactly 36.5 and 120.25 shows the coordinates came through the comma
            // locale without being reformatted with commas.
            Assert.Equal("36.5 120.25", (string)image.Element(one + "Position").Attribute("x") + " " + (string)image.Element(one + "Position").Attribute("y"));
        }
    }

    [Fact]
    public void Insert_at_cursor_fits_a_new_outline_against_the_others_in_a_comma_locale()
    {
        using (Session s = new Session())
        {
            // The cursor's outline is new (75 by 15) and holds an image, which has a Size but no
            // Position; the other outline is left of and below it.
            XDocument notebooks = s.Notebooks;
            // Index 0 is the cursor's outline; index 1 is moved to (20, 100).
            XElement[] outlines = notebooks.Descendants(one + "Outline").Take(2).ToArray();
            outlines[0].Element(one + "Size").SetAttributeValue("width", "75.0");
            outlines[0].Element(one + "Size").SetAttributeValue("height", "15.0");
            outlines[0].Element(one + "OEChildren").AddFirst(new XElement(one + "OE", new XElement(one + "Image",
                new XElement(one + "Size", new XAttribute("width", "10.0"), new XAttribute("height", "10.0")))));
            outlines[1].Element(one + "Position").SetAttributeValue("x", "20.0");
            outlines[1].Element(one + "Position").SetAttributeValue("y", "100.0");
            notebooks.Save(s.Store);

            InGerman(() => s.Send(o => o.SelectOutputMenuItem("0")));

            // The 40 by 30 capture at (36, 86) would reach 14 into the other outline, so its
            // height is cut to 14 and its width to 18.
            XElement size = s.Named("Page", "Weekly review").Element(one + "Outline").Element(one + "Size");
            // 14 × 40 / 30 is 18.67, so a width of 18 matches keeping the capture's 40:30
            // proportion with the fraction dropped.
            Assert.Equal("18 14", (string)size.Attribute("width") + " " + (string)size.Attribute("height"));
            Assert.Equal(new[] { "Capture successfully sent to Weekly review" }, s.Seen);
        }
    }

    /// <summary>
    /// Runs the action with de-DE as the thread's formatting culture, where decimals use a comma.
    /// The finally block restores the previous culture, so a failed assertion inside cannot leave
    /// later tests in de-DE. Only CurrentCulture changes; the UI culture is untouched.
    /// </summary>
    private static void InGerman(Action action)
    {
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            action();
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    [Fact]
    public void Settings_naming_no_single_mode_fall_back_to_insert_at_cursor()
    {
        using (Session s = new Session())
        {
            // Two modes are True at once, so no single mode is chosen; the section name and id are
            // empty.
            s.WriteSettings("", "", "InsertInUnfiled", "PromptForPage");

            // Output() follows the saved settings instead of a menu choice, and the settings file
            // must afterwards name InsertAtCursor alone among the two checked here.
            s.Send(o => o.Output());

            Assert.Equal(new[] { "Capture successfully sent to Weekly review" }, s.Seen);
            Assert.Equal("True", (string)s.Settings.Element("InsertAtCursor"));
            Assert.Equal("False", (string)s.Settings.Element("InsertInUnfiled"));
        }
    }
}
