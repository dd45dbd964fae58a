// Namespaces the client imports (CreateEditCode and NewAvgCode: PTO.Data; ApprovedRequests:
// Syvetix.ProPTOUtils) but takes no type from. Declaring them here makes those using directives
// resolve.

namespace PTO.Data
{
}

namespace Syvetix.ProPTOUtils
{
}
