using Utility.SettingSystem;

namespace Utility.TreeModel
{
    /// <summary>
    /// A tree setting object, seen without its node types.
    /// </summary>
    public interface ITreeSettingObject : ISettingObject
    {
        ISettingObject Root { get; }
    }
}
