// Stand-in for DG.Tweening (DOTween), RotaryHeart.Lib.SerializableDictionary, Proyecto26 (RestClient),
// MiniJSON and UnityEngine.SceneManagement (the game has one scene): src/ names them only in `using` lines, so an empty namespace each is enough. Compiled
// into the Game assembly, since a namespace without types does not cross an assembly reference.
namespace DG.Tweening { }
namespace RotaryHeart.Lib.SerializableDictionary { }
namespace Proyecto26 { }
namespace MiniJSON { }
namespace UnityEngine.SceneManagement { }
