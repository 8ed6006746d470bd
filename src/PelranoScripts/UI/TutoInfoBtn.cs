/*
 * Declares a tutorial-specific InfoBtn type that adds nothing of its own.
 */
namespace PelranoScripts.UI
{
    public class TutoInfoBtn : InfoBtn
    {
    }
}
