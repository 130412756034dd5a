// Namespaces that the other parts import (using directives) and that hold no type of this part; a
// namespace is only seen from another assembly when some type lives in it.
namespace TaxDeed.Infrastructure.CrossCutting.Utilities.Extensions { internal static class NamespaceDoc { } }
namespace TaxDeed.Infrastructure.CrossCutting.Utilities.Diagnostics { internal static class NamespaceDoc { } }
namespace TaxDeed.Infrastructure.CrossCutting.Utilities.Data { internal static class NamespaceDoc { } }
namespace TaxDeed.Infrastructure.CrossCutting.Utilities.Serializer.Interfaces { internal static class NamespaceDoc { } }
namespace TaxDeed.Infrastructure.CrossCutting.Utilities.Exceptions { internal static class NamespaceDoc { } }
namespace TaxDeed.Infrastructure.CrossCutting.Utilities.ServiceRetries { internal static class NamespaceDoc { } }
namespace TaxDeed.Infrastructure.CrossCutting.Utilities.Helper { internal static class NamespaceDoc { } }
namespace TaxDeed.Infrastructure.CrossCutting.Utilities.DataHelpers { internal static class NamespaceDoc { } }
namespace TaxDeed.Infrastructure.CrossCutting.Utilities.Auth { internal static class NamespaceDoc { } }
namespace TaxDeed.Infrastructure.CrossCutting.Utilities.Interfaces { internal static class NamespaceDoc { } }
namespace TaxDeed.Infrastructure.CrossCutting.Exceptions { internal static class NamespaceDoc { } }
namespace TaxDeed.Infrastructure.CrossCutting.ServiceHandlers { internal static class NamespaceDoc { } }
namespace TaxDeed.Infrastructure.CrossCutting.Security { internal static class NamespaceDoc { } }
namespace TaxDeed.Infrastructure.CrossCutting.Interfaces { internal static class NamespaceDoc { } }
namespace TaxDeed.Infrastructure.CrossCutting.Extensions { internal static class NamespaceDoc { } }
