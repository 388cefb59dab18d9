// Part of the gamepad stand-in: a virtual SDL game controller (an Xbox 360 pad as SDL describes one) that MonoGame's own
// GamePad opens like a real pad when SDL announces it. KeyBoard feeds it from the keyboard every frame.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Protein {
/// <summary>Attaches and feeds the virtual pad through SDL's virtual joystick API (SDL 2.24 and later).</summary>
internal static class VirtualGamePad {
	const string Lib = "libSDL2-2.0.so.0";
	// SDL game controller layout: 21 buttons (A B X Y Back Guide Start LStick RStick LShoulder RShoulder Up Down Left Right ...), 6 axes.
	public const int ButtonCount = 21, AxisCount = 6;
	public const int A = 0, B = 1, X = 2, Y = 3, Back = 4, Start = 6, DPadUp = 11, DPadDown = 12, DPadLeft = 13, DPadRight = 14;
	public const int LeftX = 0, LeftY = 1, TriggerLeft = 4, TriggerRight = 5;

	[StructLayout(LayoutKind.Sequential)]
	struct Desc {
		public ushort Version, Type, NAxes, NButtons, NHats, VendorId, ProductId, Padding;
		public uint ButtonMask, AxisMask;
		public IntPtr Name, UserData, Update, SetPlayerIndex, Rumble, RumbleTriggers, SetLED, SendEffect;
	}

	[StructLayout(LayoutKind.Sequential)]
	struct JoystickGuid { public long Low, High; }

	[DllImport(Lib)] static extern int SDL_JoystickAttachVirtualEx(ref Desc desc);
	[DllImport(Lib)] static extern JoystickGuid SDL_JoystickGetDeviceGUID(int deviceIndex);
	[DllImport(Lib)] static extern void SDL_JoystickGetGUIDString(JoystickGuid guid, byte[] text, int size);
	[DllImport(Lib)] static extern int SDL_GameControllerAddMapping(string mapping);
	[DllImport(Lib)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
	[DllImport(Lib)] static extern int SDL_JoystickGetDeviceInstanceID(int deviceIndex);
	[DllImport(Lib)] static extern int SDL_NumJoysticks();
	[DllImport(Lib)] static extern int SDL_SetHint(string name, string value);
	[DllImport(Lib)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
	[DllImport(Lib)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
	[DllImport(Lib)] static extern void SDL_JoystickUpdate();

	static IntPtr _pad;
	static int _instance = -1;

	/// <summary>Attaches the pad and maps it as a game controller; SDL then announces it and MonoGame opens it.
	/// Returns the joystick to feed, or IntPtr.Zero when SDL has no virtual joysticks. The pad lives as long as SDL's
	/// joystick system (a disposed Game quits SDL), so a pad still attached is reused.</summary>
	public static IntPtr Attach() {
		try {
			for (int i = SDL_NumJoysticks() - 1; i >= 0 && _pad != IntPtr.Zero; i--)
				if (SDL_JoystickGetDeviceInstanceID(i) == _instance) return _pad;
			// The keyboard drives the pad, so its state must count even while SDL sees no focused window.
			SDL_SetHint("SDL_JOYSTICK_ALLOW_BACKGROUND_EVENTS", "1");
			var desc = new Desc {
				Version = 1, Type = 1 /* game controller */, NAxes = AxisCount, NButtons = ButtonCount,
				VendorId = 0x045e, ProductId = 0x028e,
				ButtonMask = (1u << ButtonCount) - 1, AxisMask = (1u << AxisCount) - 1,
				Name = Marshal.StringToHGlobalAnsi("Keyboard Pad"),
			};
			int index = SDL_JoystickAttachVirtualEx(ref desc);
			if (index < 0) return IntPtr.Zero;
			var guid = new byte[33];
			SDL_JoystickGetGUIDString(SDL_JoystickGetDeviceGUID(index), guid, guid.Length);
			SDL_GameControllerAddMapping(Encoding.ASCII.GetString(guid, 0, Array.IndexOf(guid, (byte)0)) + ",Keyboard Pad," +
				"a:b0,b:b1,x:b2,y:b3,back:b4,guide:b5,start:b6,leftstick:b7,rightstick:b8,leftshoulder:b9,rightshoulder:b10," +
				"dpup:b11,dpdown:b12,dpleft:b13,dpright:b14,leftx:a0,lefty:a1,rightx:a2,righty:a3,lefttrigger:a4,righttrigger:a5,");
			_instance = SDL_JoystickGetDeviceInstanceID(index);
			return _pad = SDL_JoystickOpen(index);
		} catch (DllNotFoundException) {
			return IntPtr.Zero;
		} catch (EntryPointNotFoundException) {
			return IntPtr.Zero;
		}
	}

	public static void SetButton(IntPtr pad, int button, bool down) { SDL_JoystickSetVirtualButton(pad, button, (byte)(down ? 1 : 0)); }
	public static void SetAxis(IntPtr pad, int axis, short value) { SDL_JoystickSetVirtualAxis(pad, axis, value); }
	/// <summary>Makes the values set so far visible to GamePad.GetState at once.</summary>
	public static void Commit() { SDL_JoystickUpdate(); }
}
}
