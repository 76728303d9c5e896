// The Environment Gator debug window on the "EGGUI" object (toggled with G); the cursor
// manager shows the cursor while it is open.
public class EGGUI : EnvG_GUI
{
    public bool isGuiOn
    {
        get { return IsGuiOn; }
    }
}
