namespace Utility.GameSystem.LogicFramework.Internal
{
}
