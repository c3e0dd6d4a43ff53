/*
 * Component for behavior that is not drawn; it is always built with Visible false, and the caller
 * chooses whether it is Active.
 */
namespace XPunk.Core
{
    public class Logic : Component
    {
        public Logic(bool active)
            : base(active, false)
        {
            return;
        }

        public override void Update()
        {
            base.Update();
        }
    }
}
