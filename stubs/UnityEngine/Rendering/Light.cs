// Stands in for UnityEngine.Light (enabled via Behaviour).
namespace UnityEngine
{
    public class Light : Behaviour { }
}
