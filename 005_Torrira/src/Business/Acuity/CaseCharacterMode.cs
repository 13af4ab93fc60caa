namespace Torrira.Business.Acuity
{
    /// <summary>
    /// Casing applied to a text answer, exported as the question's CaseMode setting.
    /// </summary>
    public enum CaseCharacterMode : byte
    {
        NoCase = 0,

        LowerCase = 1,

        ProperCase = 2
    }
}
