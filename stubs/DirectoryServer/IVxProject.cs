// Stand-in for the directory server's client library (the server can't be had here).
namespace DirectoryServer
{
    public interface IVxProject
    {
        uint ID { get; }
        uint ParentID { get; }
        string Name { get; }
        uint QuestionnaireId { get; }
        IVxQuestionnaire Questionnaire();
    }
}
