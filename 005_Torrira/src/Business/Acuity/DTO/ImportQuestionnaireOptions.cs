
/*
 * Four questionnaire import modes; with no explicit values, Append is 0 and Update is 3.
 */
namespace Torrira.Business.Acuity.DTO {
    public enum ImportQuestionnaireOptions {
        Append,
        Overwrite,
        AppendNew,
        Update
    };
}
