// Namespaces that the library's customizations (Syvetix.ProPTO.APIs, Syvetix.ProPTO.Contracts) and
// the client (PTOCalcLibrary, GSPTOCalcLibrary, Syvetix.CalcLib) import but take no type from any more.
// Another assembly sees a namespace only through a type declared in it, hence the empty internal
// class in each of the client's three.

namespace Syvetix.ProPTO.APIs
{
}

namespace Syvetix.ProPTO.Contracts
{
}

namespace PTOCalcLibrary
{
    internal static class NamespaceMarker
    {
    }
}

namespace GSPTOCalcLibrary
{
    internal static class NamespaceMarker
    {
    }
}

namespace Syvetix.CalcLib
{
    internal static class NamespaceMarker
    {
    }
}
