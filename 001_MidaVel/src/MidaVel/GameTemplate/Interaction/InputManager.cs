/*
 * Polls Unity input every frame and keeps one InputAction per touch fingerId on mobile, or per
 * mouse button 0 and 1 elsewhere. It reports down, move and up to handlers that arrive as payloads
 * of the register and unregister notifications. AllInputActions yields the stored action for each
 * slot, or null when no gesture is in progress. ProcessAction starts an action from a null slot on
 * input down, and ends an existing one on input up. The action is stored before its down dispatch
 * and removed after its up dispatch.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MidaVel.GameTemplate.Interaction
{
	public class InputManager : MonoBehaviour
	{
		/// <summary>
		/// The depth given to CameraTools.GetWorldPosition when it converts screen points to world
		/// space.
		/// </summary>
		private const float depth = 1f;

		public static InputManager Instance { get; private set; }

		private Camera screenCamera;
		private Dictionary<int, InputAction> actions = new Dictionary<int, InputAction>();
		private List<IInputHandler> inputHandlers = new List<IInputHandler>();

		public bool Debug;

		private void Awake()
		{
			// A second InputManager throws during Awake instead of replacing Instance.
			if (Instance != null)
			{
				throw new System.Exception("Input manager initialized more than once");
			}

			Instance = this;
		}

		private void Start()
		{
			screenCamera = Camera.main;

			// These registrations pair with the Unregister calls in OnDestroy.
			Plugin.Backend.Notifications.Instance.Register(NotificationIds.REGISTER_INPUTHANDLER, Register);
			Plugin.Backend.Notifications.Instance.Register(NotificationIds.UNREGISTER_INPUTHANDLER, Unregister);
		}

		private void OnDestroy()
		{
			Plugin.Backend.Notifications.Instance.Unregister(NotificationIds.REGISTER_INPUTHANDLER, Register);
			Plugin.Backend.Notifications.Instance.Unregister(NotificationIds.UNREGISTER_INPUTHANDLER, Unregister);
		}

		private void Register(object payload)
		{
			// Payloads that are not handlers are ignored, and a handler registered twice is called
			// twice.
			if (payload is IInputHandler)
			{
				inputHandlers.Add(payload as IInputHandler);
			}
		}

		private void Unregister(object payload)
		{
			if (payload is IInputHandler)
			{
				inputHandlers.Remove(payload as IInputHandler);
			}
		}

		private void Update()
		{
			int i = 0;
			// i follows the yield order, so it is the touch index on mobile and the mouse button
			// number on desktop.
			foreach (InputAction action in AllInputActions())
			{
				ProcessAction(action, i++);
			}
		}

		private IEnumerable<InputAction> AllInputActions()
		{
			if (Application.isMobilePlatform)
			{
				for (int i = 0; i < Input.touchCount; i++)
				{
					InputAction action;
					// A slot with no stored action yields null.
					actions.TryGetValue(Input.GetTouch(i).fingerId, out action);

					yield return action;
				}
			}
			else
			{
				for (int i = 0; i < 2; i++)
				{
					InputAction action;
					actions.TryGetValue(i, out action);

					yield return action;
				}
			}
		}

		private void ProcessAction(InputAction action, int inputIndex)
		{
			bool isNewAction = false;
			bool isEnd = false;

			if (action == null)
			{
				// A null slot can only start on input down, and an existing action can only end on
				// input up.
				if (GetInputDown(out action, inputIndex))
				{
					isNewAction = true;
				}
			}
			else if (GetInputUp(action, inputIndex))
			{
				isEnd = true;
			}

			if (action != null)
			{
				Vector2 position = action.type == InputType.Fingers ? Input.GetTouch(inputIndex).position : new Vector2(Input.mousePosition.x, Input.mousePosition.y);

				Vector3 worldPosition = CameraTools.GetWorldPosition(depth, position, Camera.main);

				// For a new action, Update already samples once because there are no timestamps
				// yet. AddPoint then appends the same position at the same Time.time. The gesture
				// therefore starts with two samples, so the Count-2 lookups in InputAction are
				// valid from the first dispatch.
				action.Update(position, worldPosition);

				if (isNewAction)
				{
					// The action is stored before dispatch so that the next frame finds it in its
					// slot.
					StoreAction(action, inputIndex);
					action.AddPoint(worldPosition);

					DispatchOnDown(action);
				}
				else if (isEnd)
				{
					// The final point is added even within 0.05 seconds, so up handlers see the
					// release position.
					action.AddPoint(worldPosition);
					DispatchOnUp(action);

					RemoveAction(action, inputIndex);
				}
				else
				{
					DispatchOnMove(action);
				}
			}
		}

		private void StoreAction(InputAction action, int inputIndex)
		{
			if (action.type == InputType.Fingers)
			{
				actions[Input.GetTouch(inputIndex).fingerId] = action;
			}
			else
			{
				actions[inputIndex] = action;
			}
		}

		private void RemoveAction(InputAction action, int inputIndex)
		{
			if (action.type == InputType.Fingers)
			{
				actions.Remove(Input.GetTouch(inputIndex).fingerId);
			}
			else
			{
				actions.Remove(inputIndex);
			}
		}

		private void DispatchOnMove(InputAction action)
		{
			foreach (IInputHandler handler in inputHandlers)
			{
				handler.OnInputMove(action);
			}
		}

		private void DispatchOnUp(InputAction action)
		{
			// Up events go to handlers in reverse registration order, while down and move go in
			// forward order.
			for (int i = inputHandlers.Count - 1; i >= 0; i--)
			{
				inputHandlers[i].OnInputUp(action);
			}
		}

		private void DispatchOnDown(InputAction action)
		{
			foreach (IInputHandler handler in inputHandlers)
			{
				handler.OnInputDown(action);
			}
		}

		private bool GetInputDown(out InputAction data, int inputIndex)
		{
			// If we touched the screen this frame, the input down action was a touch
			if (Input.touchCount > 0)
			{
				// The mouse is checked only when there are no touches.
				if (Input.GetTouch(inputIndex).phase == TouchPhase.Began)
				{
					data = new InputAction(InputType.Fingers);
					return true;
				}
			}
			else if (Input.GetMouseButtonDown(inputIndex))
			{
				data = new InputAction(InputType.Mouse);
				return true;
			}

			data = null;
			return false;
		}

		private bool GetInputUp(InputAction data, int inputIndex)
		{
			if (data == null)
			{
				return false;
			}

			if (data.type == InputType.Fingers)
			{
				Touch touch = Input.GetTouch(inputIndex);
				// A canceled touch ends the gesture just like a lifted finger.
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					return true;
				}
			}
			else if (data.type == InputType.Mouse)
			{
				if (Input.GetMouseButtonUp(inputIndex))
				{
					return true;
				}
			}

			return false;
		}

		private void OnGUI()
		{
		}
	}
}
