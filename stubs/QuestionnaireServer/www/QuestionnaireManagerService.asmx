<%-- Stand-in of the questionnaire server: the QuestionnaireManagerService web service. --%>
<%@ WebService Language="C#" Class="QuestionnaireServer.QuestionnaireManagerService, QuestionnaireServer" %>
