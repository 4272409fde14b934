// DalleNo.Meteogram.Graph and DalleNo.Meteogram.View are named only by using directives
// (DalleNo.ViewModel/Dialogs/ShowForecastDialog.cs); a namespace exists once it holds a type.
namespace DalleNo.Meteogram.Graph { internal static class Namespace { } }
namespace DalleNo.Meteogram.View { internal static class Namespace { } }
