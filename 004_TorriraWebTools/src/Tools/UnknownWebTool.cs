/*
 * Fallback tool that renders nothing: both GetHTML overloads return an empty string.
 */
namespace Torrira.WebTools.Tools
{
    public class UnknownWebTool : WebTool
    {
        public UnknownWebTool(int id, WebToolType type, string name, WebToolManager _manager)
            : base(id, type, name, _manager)
        {

        }

        public override string GetHTML()
        {
            return "";
        }

        public override string GetHTML(IWebToolParams webToolParams)
        {
            return "";
        }

        public override IWebToolParams CreateWebToolParamsInstance()
        {
            // Callers of WebToolManager.CreateWebToolParamsInstance receive null for this tool and
            // must check for it.
            return null;
        }
    }
}
