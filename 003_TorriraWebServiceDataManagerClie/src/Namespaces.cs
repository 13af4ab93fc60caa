// Namespaces that the files import with a using directive but take no type from: declared empty
// so that the using directives compile.
namespace Torrira.Business.Core { }
namespace Torrira.Business.Designer { }
namespace Torrira.Business.WebService { }
namespace Torrira.DataManager { }
namespace Torrira.WebService.DataManager.Client.Dialog { }
namespace Torrira.WebService.DataManager.Client.SecurityManager2 { }
namespace Torrira.WebService.DataManager.Client.QuestionnaireManager.Model { }
namespace Torrira.WebService.Tools.Common.Log { }
namespace Zennerio.Resources { }
