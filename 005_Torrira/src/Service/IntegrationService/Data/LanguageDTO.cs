/*
 * Holds a language index and code; LanguagesDTO has no members.
 */
namespace Torrira.Service.IntegrationService.Data
{
    public class LanguagesDTO
    {
    }
    public class LanguageDTO
    {
        public int Index { get; set; }
        public string Code { get; set; }
    }
}
