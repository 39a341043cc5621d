/*
 * Names the notifications that add or remove an InputManager input handler.
 */
using System;

namespace MidaVel.GameTemplate.Interaction
{
	public class NotificationIds
	{
		public const String REGISTER_INPUTHANDLER = "Register Input";
		public const String UNREGISTER_INPUTHANDLER = "Unregister Input";
	}
}
