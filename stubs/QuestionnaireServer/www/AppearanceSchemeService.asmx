<%-- Stand-in of the questionnaire server: the AppearanceSchemeService web service. --%>
<%@ WebService Language="C#" Class="QuestionnaireServer.AppearanceSchemeService, QuestionnaireServer" %>
