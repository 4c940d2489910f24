// Namespaces that the game's files import and use nothing from (DOTween, FullSerializer, I2
// Localization, MaterialUI, Boomlagoon JSON, Unity UI and others). A namespace exists for the compiler
// only through a type, so each holds one empty marker.
namespace DG.Tweening { internal static class Marker { } }
namespace FullSerializer { internal static class Marker { } }
namespace I2.Loc { internal static class Marker { } }
namespace MaterialUI { internal static class Marker { } }
namespace Boomlagoon.JSON { internal static class Marker { } }
namespace UnityEngine.UI { internal static class Marker { } }
namespace Sdl { internal static class Marker { } }
namespace SolviRo { internal static class Marker { } }
namespace Riddle { internal static class Marker { } }
namespace CloudMoe { internal static class Marker { } }
namespace ButtonUtils { internal static class Marker { } }
