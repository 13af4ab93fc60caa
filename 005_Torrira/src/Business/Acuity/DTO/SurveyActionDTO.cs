namespace Torrira.Business.Acuity.DTO
{
    /// <summary>
    /// A survey as the platform reports it.
    /// </summary>
    public class SurveyActionDTO
    {
        public SurveyStatus Status { get; set; }
    }
}
