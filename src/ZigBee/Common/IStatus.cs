/*
 * Callback contract for reacting to changes in a device, logic or scene.
 */
using ZigBee.Device;

namespace ZigBee.Common
{
    public interface IStatus
    {
        void Changed(CommonDevice common);
        void ChangedILogicStatus(Logic logic);
        void ChangedISceneStatus(Scene scene);
    }
}
