// The string table DalleNoResources.resx (neutral English) with its pl, de and es satellites. The
// callers read it through new ResourceManager(typeof(DalleNoResources)), so this type's full name is
// the resources' base name and its assembly holds them.
namespace DalleNo.Resources.Resources
{
    public static class DalleNoResources
    {
    }
}
