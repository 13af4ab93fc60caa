// Stand-in for the VxNetString library: the password transform that the client applies before
// LoginEx. The files don't show its algorithm, so this stand-in passes the password unchanged,
// and the stand-in questionnaire server expects it unchanged.
namespace VxNetString
{
    public static class Util
    {
        public static string Method_3(string _password)
        {
            return _password;
        }

        /// <summary>
        /// Same transform under the name the library client uses.
        /// </summary>
        public static string DecryptPassword(string _password)
        {
            return Method_3(_password);
        }
    }
}
