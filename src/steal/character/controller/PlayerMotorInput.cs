/*
 * Collects one frame of horizontal and jump input into read-only properties. Keyboard axes are
 * used in the editor and the Windows and macOS players, and the TouchController's on-screen
 * buttons elsewhere. Each ReadInput call overwrites every property.
 */
using UnityEngine;

namespace steal.character.controller
{
    public class PlayerMotorInput
    {
        TouchController _device;
        public float horizInput { get; private set; }
        public bool jumpButtonDown { get; private set; }
        public bool jumpButtonReleased { get; private set; }
        public bool leftOrRightReleased { get; private set; }

        public PlayerMotorInput(TouchController inputDevice)
        {
            _device = inputDevice;
        }

        public void ReadInput()
        {
            if (Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer
                || Application.platform == RuntimePlatform.OSXPlayer)
            {
                ReadKeyboardInput();
            }
            else
            {
                ReadTouchInput();
            }
        }

        private void ReadTouchInput()
        {
            horizInput = 0;

            // Right is checked after Left, so holding both gives +1.
            if (_device.GetButton(TouchController.TouchKey.Left))
            {
                horizInput = -1;
            }

            if (_device.GetButton(TouchController.TouchKey.Right))
            {
                horizInput = 1;
            }

            // True only on the frame either direction button comes up, which PlayerMotorController
            // uses to reset air acceleration.
            leftOrRightReleased = _device.GetButtonUp(TouchController.TouchKey.Left)
                || _device.GetButtonUp(TouchController.TouchKey.Right);
            jumpButtonDown = _device.GetButtonDown(TouchController.TouchKey.Jump);
            jumpButtonReleased = _device.GetButtonUp(TouchController.TouchKey.Jump);
        }

        private void ReadKeyboardInput()
        {
            horizInput = 0;

            // GetAxisRaw skips input smoothing, so digital keys give exactly -1, 0 or 1.
            horizInput = Input.GetAxisRaw("Horizontal");
            // Treats the Horizontal axis as a button, true on the frame its key is released.
            leftOrRightReleased = Input.GetButtonUp("Horizontal");
            jumpButtonDown = Input.GetButtonDown("Jump");
            jumpButtonReleased = Input.GetButtonUp("Jump");
        }
    }
}
