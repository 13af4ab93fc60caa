/*
 * Tests load the slider tool catalogue from Tools.xml beside the test binaries and check rendered
 * HTML, script tags, unknown ids and setting updates. Each test builds its own manager, so no
 * state passes between tests.
 */
using System;
using System.IO;
using Torrira.WebTools;
using Torrira.WebTools.Tools;
using Xunit;

namespace Torrira.Tests
{
    public class WebToolsTests
    {
        internal static WebToolManager CatalogueManager()
        {
            string tools = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Tools");
            // The "img" and "js" arguments reappear as the handleimage and script src prefixes
            // asserted below.
            return new WebToolsClient().CreateToolManagerInstance(Path.Combine(tools, "Tools.xml"), "img", "js");
        }

        [Fact]
        public void CatalogueGivesTheSliderHtmlAndItsScriptTags()
        {
            WebToolManager manager = CatalogueManager();
            WebToolType slider = Assert.Single(manager.GetTypes());
            Assert.True(manager.GetTools(slider).Count >= 2);

            TorriraSliderParams pars = (TorriraSliderParams)manager.CreateWebToolParamsInstance(1);
            pars.Min = 0;
            pars.Max = 10;
            pars.Name = "a<b";
            string html = manager.GetToolHtml(1, pars);

            Assert.StartsWith("<div class=\"torrira.slider\" orientation=\"horizontal\" handleimage=\"img/", html);
            Assert.Contains("min=\"0\" max=\"10\"", html);
            // The name "a<b" must come out HTML-encoded inside the attribute.
            Assert.Contains("slidername=\"a&lt;b\"", html);
            Assert.Equal("<script type=\"text/javascript\" src=\"js/torrira.slider.js\" ></script>", manager.GetToolScriptsHtml(2));
            Assert.False(((TorriraSlider)manager.GetTool(2)).IsHorizontal);
        }

        [Fact]
        public void UnknownToolIdGivesNoToolAndSliderRefusesOtherParams()
        {
            WebToolManager manager = CatalogueManager();
            Assert.Null(manager.GetTool(99));
            // Assert.Throws matches the exact type, so null params for slider 1 must raise a plain
            // Exception, not a subclass.
            Assert.Throws<NullReferenceException>(() => manager.GetToolHtml(99, null));
            Assert.Throws<Exception>(() => manager.GetToolHtml(1, null));
        }

        [Fact]
        public void SettingSetBeforeTheToolIsLoadedKeepsItsOtherStoredSettings()
        {
            TorriraSlider slider = (TorriraSlider)CatalogueManager().GetTool(1);
            slider.SetSetting("orientation", "vertical");
            Assert.False(slider.IsHorizontal);
            // The stored value still holds the raw $ImageFolder placeholder, unlike the "img/"
            // path in rendered HTML.
            Assert.Equal("$ImageFolder/slider_handle.png", slider.GetSetting("handleimage").Value);
        }
    }
}
