// Stand-in for Rewired: a player with a keyboard and one connected pad whose D-pad buttons Stubs.Keys presses.
using System.Collections.Generic;

namespace Rewired
{
    public enum ControllerType { Keyboard, Mouse, Joystick, Custom }

    public class Controller
    {
        public ControllerType type { get; internal set; }
    }

    public class Joystick : Controller
    {
        internal readonly Stubs.Gamepad template = new Stubs.Gamepad();

        public T GetTemplate<T>() where T : IControllerTemplate => template is T t ? t : default;
    }

    public interface IControllerTemplate
    {
    }

    public interface IControllerTemplateButton
    {
        bool justPressed { get; }
    }

    public interface IControllerTemplateDPad
    {
        IControllerTemplateButton up { get; }
        IControllerTemplateButton down { get; }
        IControllerTemplateButton left { get; }
        IControllerTemplateButton right { get; }
    }

    public interface IGamepadTemplate : IControllerTemplate
    {
        IControllerTemplateDPad dPad { get; }
    }

    public class Player
    {
        public ControllerHelper controllers { get; } = new ControllerHelper();

        public class ControllerHelper
        {
            internal readonly Controller keyboard = new Controller { type = ControllerType.Keyboard };
            internal Controller lastActive;

            /// <summary>
            /// One joystick is always listed, even with no pad plugged in; Rewired lists only the
            /// joysticks assigned to the player.
            /// </summary>
            public IList<Joystick> Joysticks { get; } = new List<Joystick> { new Joystick { type = ControllerType.Joystick } };

            public Controller GetLastActiveController() => lastActive;
        }
    }
}
