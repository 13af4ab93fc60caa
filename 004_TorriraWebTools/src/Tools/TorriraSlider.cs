/*
 * Renders a slider tool as a single div element whose attributes come first from the tool's stored
 * settings and then from the caller's slider values. GetHTML with parameters accepts only a
 * TorriraSliderParams. It writes each setting as name="value", substituting the manager's image
 * folder for $ImageFolder. It then appends the fixed slider attributes, HTML-encoding the string
 * values, and puts the result in place of the [params] marker in the template. The parameterless
 * overload always throws.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;

namespace Torrira.WebTools.Tools
{
    [System.Runtime.InteropServices.ClassInterface(ClassInterfaceType.AutoDual)]
    public class TorriraSlider : WebTool
    {

        /// <summary>
        /// The [params] marker is the only part replaced; everything else is emitted as written.
        /// </summary>
        private string m_htmlCode = "<div class=\"torrira.slider\" [params]></div>";

        public TorriraSlider(int id, WebToolType type, string name, WebToolManager _manager)
            : base(id, type, name, _manager)
        {

        }

        public override string GetHTML()
        {
            // The slider cannot render without per-call values, so callers must use the overload
            // that takes parameters.
            throw new Exception("Slider tool require parameters");
        }

        /// <summary>
        /// Only TorriraSliderParams are accepted; any other type, including null, throws.
        /// </summary>
        public override string GetHTML(IWebToolParams webToolParams)
        {
            TorriraSliderParams pars = webToolParams as TorriraSliderParams;
            if (pars != null)
            {
                string strParams = "";
                // add tool's settings
                foreach (WebToolSetting setting in Settings)
                {
                    // Reading Settings loads the tool's rows on first use; setting values are
                    // inserted without HTML encoding, e.g. orientation with value horizontal
                    // yields orientation="horizontal" followed by a space.
                    strParams += setting.Name  + "=\"" + setting.Value.Replace("$ImageFolder", Manager.ImageFolder) + "\" ";
                }
                //add params provided by user
                strParams += string.Format(
                    "min=\"{0}\" max=\"{1}\" steps=\"{2}\" slidername=\"{3}\" startvalue=\"{4}\" valuesDefinition=\"{5}\" labelsDefinition=\"{6}\" enableDefaultValue=\"{7}\""
                    , pars.Min, pars.Max, pars.Steps, WebUtility.HtmlEncode(pars.Name), pars.StartValue,
                    WebUtility.HtmlEncode(pars.ValuesDef), WebUtility.HtmlEncode(pars.LabelsDef),
                    WebUtility.HtmlEncode(pars.EnableDefaultValue));

                

                return m_htmlCode.Replace("[params]", strParams);
            }
            throw new Exception("Invalid param type. Type expected: " + typeof(TorriraSliderParams).ToString());
        }

        public override IWebToolParams CreateWebToolParamsInstance()
        {
            return new TorriraSliderParams();
        }

        public bool IsHorizontal
        {
            // GetSetting throws when no orientation setting exists, so this property needs that
            // setting stored for the tool.
            get { return GetSetting("orientation").Value == "horizontal"; }
        }
    }

}
