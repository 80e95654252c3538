// Stand-ins for namespaces that scripts import and use nothing from. A namespace needs a type to exist, so
// each holds one internal placeholder class.
namespace Lean.Touch { internal static class Placeholder { } }
namespace EasyMobile { internal static class Placeholder { } }
namespace PublisherConstants { internal static class Placeholder { } }
namespace UnityCoreExtensions { internal static class Placeholder { } }
namespace EZ.Internal { internal static class Placeholder { } }
