// Stand-in for MPUIKit's MPImage (a procedural UI image package): an Image.
using UnityEngine.UI;

namespace MPUIKIT
{
    public class MPImage : Image
    {
    }
}
