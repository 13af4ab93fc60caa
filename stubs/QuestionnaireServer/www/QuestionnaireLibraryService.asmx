<%-- Stand-in of the questionnaire server: the QuestionnaireLibraryService web service. --%>
<%@ WebService Language="C#" Class="QuestionnaireServer.QuestionnaireLibraryService, QuestionnaireServer" %>
