// The code imports these namespaces (see the using lines of the view models and pages), but
// nothing it uses lives in them; each is declared here so that its using compiles.
namespace QuaraTo.Constants
{
    internal static class NamespaceDeclaration
    {
    }
}

namespace QuaraTo.Entity
{
    internal static class NamespaceDeclaration
    {
    }
}

namespace QuaraTo.DataContainers
{
    internal static class NamespaceDeclaration
    {
    }
}

namespace QuaraTo.Resx
{
    internal static class NamespaceDeclaration
    {
    }
}

namespace QuaraTo.Pages.Login
{
    internal static class NamespaceDeclaration
    {
    }
}
