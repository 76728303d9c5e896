/*
 * Activates the referenced object and, when it carries a ShopGUI, opens that shop; otherwise the
 * base use action runs.
 */
namespace GoldDigger
{
    public class ShopUseAction : UseAction
    {
        public override void StartUsing() {
            GameObjectReference.SetActive(true);
            if (GameObjectReference.GetComponent<ShopGUI>()) {
                GameObjectReference.GetComponent<ShopGUI>().Show();
            }
            else {
                base.StartUsing();
            }
        }
    }
}
