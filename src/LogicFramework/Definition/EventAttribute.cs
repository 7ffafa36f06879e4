/*
 * Marks a field as an event and stores only its display name.
 */
namespace Utility.GameSystem.LogicFramework.Definition
{
    public class EventAttribute : LogicFieldDefinitionAttribute
    {
        public EventAttribute(string showName) : base(showName)
        {
        }
    }
}
