// Stand-in for UnityEngine.ISerializationCallbackReceiver (Unity engine host): the hook after deserialization.
namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnAfterDeserialize();
    }
}
