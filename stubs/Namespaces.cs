// Stand-in for libraries named only in using directives (UnityEngine.Networking, UnityEngine.Serialization, Vectrosity, AppsFlyerSDK, QFramework, AlvaraNetwork): empty namespaces.
namespace UnityEngine.Networking { }

namespace UnityEngine.Serialization { }

namespace Vectrosity { }

namespace AppsFlyerSDK { }

namespace QFramework { }
namespace AlvaraNetwork { }
