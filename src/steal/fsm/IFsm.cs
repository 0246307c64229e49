/*
 * What an action sees of its machine: events and updates.
 */
namespace steal.fsm
{
    public interface IFsm
    {
        void SendEvent(int evt, object data);
        void Update(float dt);
    }
}
