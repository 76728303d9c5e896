using System;
using System.Collections;
using UnityEngine;


/// <summary>
/// A list of extended controller functions
/// </summary>
public static class PS4ControllerManager
{
    static int _userId;

    static Coroutine _blinking;

    static PS4ControllerManager()
    {
        // Read once, on first use of this class. A user who signs in later is not picked up.
        _userId = PS4PrimaryUser.Id;
    }

    /// <summary>
    /// Enables you to request ControllerInput state
    /// </summary>
    /// <param name="onInputReceived">Used to callback when received</param>
    public static void RequestInput(Action onInputReceived)
    {
        CoroutineContainer.RunCoroutine(RequestControllerInputCoroutine(onInputReceived));
    }


    static IEnumerator RequestControllerInputCoroutine(Action onInputReceived)
    {
        bool awaitingInput = true;

        while (awaitingInput)
        {
			// Polls once per frame. The loop ends on a frame where Joystick1Button0 is held, and
			// the callback runs on the following frame.
			awaitingInput = !Input.GetKey(KeyCode.Joystick1Button0);
            yield return null;
        }

        onInputReceived.SafeInvoke();
    }

    ///<summary>
    /// Informs ControllerInput Manager that it can start the light blink.
    /// </summary>
    public static void Blink(Color from, Color to, float duration = 3, float speed = 0.1f)
    {
        // Stopping first means at most one blink routine runs, since _blinking can track only one.
        CancelBlinking();
        _blinking = CoroutineContainer.RunCoroutine(BlinkCororutine(from, to, speed));
        // The delayed cancel stops whatever blink is current when it fires, which may belong to a
        // later Blink call.
        SelfSpawningSingleton<CoroutineContainer>.Instance.DoAfterSeconds(CancelBlinking, duration);
    }

    static IEnumerator BlinkCororutine(Color from, Color to, float speed)
    {
        // StartCoroutine runs this synchronously up to the first yield. So this clears the field
        // before Blink stores the returned handle, and the stored handle survives.
        _blinking = null;
        float duration = 0;

        // Never ends by itself. Only CancelBlinking stops it.
        while (true) //go forever until stopped manually
        {
            yield return null;
            duration += Time.deltaTime;
            // PingPong(t, 1) goes 0 to 1 and back. With speed 0.1, t reaches 1 after 10 seconds,
            // so the default 3-second blink gets 30% of the way from 'from' to 'to'.
            Color currentColor = Color.Lerp(from, to, Mathf.PingPong(duration * speed, 1));
        }
    }

    ///<summary>
    /// Stops any lightbar blinking that may be underway
    /// </summary>
    public static void CancelBlinking()
    {
        if (_blinking != null)
        {
            CoroutineContainer.CancelCoroutine(_blinking);
            _blinking = null;
        }
    }

    /// <summary>
    /// Vibrate the controller.
    /// </summary>
    /// <param name="forSeconds">Seconds to vibrate</param>
    /// <param name="largeMotorPower">Large motor power, a rumbling effect with low frequency</param>
    /// <param name="smallMotorPower">Small motor power, a sharpened effect with high frequency</param>
    public static void Vibrate(float forSeconds = 0.25f, float largeMotorPower = 0, float smallMotorPower = 0.75f)
    {
        CoroutineContainer.RunCoroutine(VibrateCoroutine(forSeconds, largeMotorPower, smallMotorPower));
    }

    /// <summary>
    /// Yields once and ends, so Vibrate has no further effect.
    /// </summary>
    static IEnumerator VibrateCoroutine(float forSeconds, float largeMotorPower = 0, float smallMotorPower = 0)
    {
        yield return null;
    }
}
