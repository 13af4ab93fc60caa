// Stand-in of the questionnaire server: AppearanceSchemeService.asmx, the appearance schemes of AppearanceSchemes.xml
// (table Scheme: Id, Name, Text).
using System;
using System.Data;
using System.Web.Services;

namespace QuestionnaireServer
{
    [WebService(Namespace = "http://tempuri.org/")]
    public class AppearanceSchemeService : SessionService
    {
        private static DataSet Schemes(Store _store)
        {
            return _store.Load("AppearanceSchemes.xml", "Scheme|Id:Int32 Name Text");
        }

        [WebMethod(EnableSession = true)]
        public DataSet GetSchemeList(out MethodResult _result)
        {
            DataSet schemes = null;
            _result = Store.Call(Session, _store =>
            {
                schemes = Schemes(_store);
                schemes.Tables[0].Columns.Remove("Text");
            });
            return schemes;
        }

        [WebMethod(EnableSession = true)]
        public string GetScheme(int _schemeId, out MethodResult _result)
        {
            string text = null;
            _result = Store.Call(Session, _store =>
            {
                DataRow[] rows = Schemes(_store).Tables[0].Select("Id=" + _schemeId);
                if (rows.Length == 0)
                    throw new Exception("Appearance scheme not found");
                text = (string)rows[0]["Text"];
            });
            return text;
        }
    }
}
