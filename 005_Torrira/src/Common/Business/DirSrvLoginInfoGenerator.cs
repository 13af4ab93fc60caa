/*
 * Builds a per-machine login ID by joining the given prefix and the computer name with a dot; for
 * example, prefix "svc" on machine "PC1" gives "svc.PC1".
 */
namespace Torrira.Common.Business
{
    using System.Windows.Forms;

    public class DirSrvLoginInfoGenerator
    {
        public const string SystemContext = "system";

        public static string GetDynamicUserID(string _prefixForUserID)
        {
            return _prefixForUserID
                   + '.' + SystemInformation.ComputerName;
        }

        public static string GetDynamicPwdForUserID(
            string _dynamicUserID)
        {
            char[] chars = _dynamicUserID.ToCharArray();
            System.Array.Reverse(chars);
            return new string(chars);
        }
    }

}
