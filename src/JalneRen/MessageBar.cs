/*
 * Shows queued banner messages that slide down from the top of the screen, one at a time. Callers
 * queue either plain messages (header, text, badge) or progress messages, whose format string
 * shows a percentage counting from a start value to an end value; both reuse pooled Message
 * objects. Update must be called each frame with the elapsed time. When no message is current, it
 * takes the first queued one and lays out the bar, building the nodes on first use. It then moves
 * the message through Delay, Appearing, Showing and Disappearing, returning it to the pool and
 * leaving the stage at the end.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;

namespace JalneRen
{
	public class MessageBar : FContainer
	{
		// Variables
		public Color headerColor = Color.yellow;
		public Color textColor = Color.white;
		
		// Singleton instance
		private static MessageBar _instance;
		
		// Message types
		private enum MessageTypes {Message, Progress};
		
		// Message states
		private enum MessageStates {Delay, Appearing, Showing, Disappearing};
		
		// Message class
		private class Message
		{
			// Properties
			public MessageTypes messageType;
			public string header;
			public string text;
			/// <summary>
			/// Only progress messages use these two values; they fill the text's format slot.
			/// </summary>
			public float startPercentage;
			public float endPercentage;
			public string badgeElement;
			public float badgeScale;
			public string challengeId;
			/// <summary>
			/// Seconds the message stays in Showing; RemoveMessage sets it to 0 to end the message
			/// early.
			/// </summary>
			public float time;
			/// <summary>
			/// Seconds to wait in Delay before sliding in; plain messages use 0.
			/// </summary>
			public float delay;
			public MessageStates state;
		}
		
		// Child nodes
		private FSliceSprite _background;
		private FSpacer _spacerMain;
		private FSprite _badge;
		private FSpacer _spacerText;
		private NMLabel _labelHeader;
		private NMLabel _labelText;
		
		// Pool
		private ObjectPool<Message> _messagePool = new ObjectPool<Message>(()=>new Message(), 0);
		
		// Messages
		private List<Message> _messageQueue = new List<Message>();
		/// <summary>
		/// The message on screen, or null when idle; it has already been taken out of the queue.
		/// </summary>
		private Message _message;
		
		// Position
		private float _startY;
		private float _endY;
		/// <summary>
		/// A single timer shared by all states and reset to 0 at each state change.
		/// </summary>
		private float _progress;
		
		// Singleton
		private MessageBar ()
		{
		}
		
		// On demand ctor
		private void Init()
		{
			// Children
			_spacerMain = new FSpacer(FSpacerType.Horizontal, false); 
			// With autoUpdate off, layout happens only on explicit UpdatePositions calls after
			// each message is assembled.
			_spacerMain.autoUpdate = false;
			_spacerMain.spacing = Defines.GUI_SPACING;
			_spacerMain.marginBottom = Defines.GUI_SPACING;
			_spacerMain.marginTop = Defines.GUI_SPACING;
			AddChild(_spacerMain);
			// Parked at screen height until the first message positions it.
			_spacerMain.y = Futile.screen.height;
			
			// Background
			_background = new FSliceSprite("Blank", Futile.screen.width, 100, 0, 30, 0, 30);
			_background.color = Color.black;
			_background.alpha = 0.5f;
			// Added as a static child so the spacer does not lay it out; Update sizes it for each
			// message.
			_spacerMain.AddStaticChild(_background);
			
			// Badge
			_badge = new FSprite("Blank");
			_spacerMain.AddChild(_badge);
			
			// Spacer for text
			_spacerText = new FSpacer(FSpacerType.Vertical, false); 
			_spacerText.spacing = Defines.GUI_SPACING * 2.0f;
			_spacerMain.AddChild(_spacerText);
			
			// Label header
			_labelHeader = new NMLabel (Assets.font, string.Empty, Defines.textFontSizeSmall, -1, -1);
			// Keeps the labels alive while Update detaches and reattaches them for each message.
			_labelHeader.shouldDestroyOnRemoveFromStage = false;
			_labelHeader.color = ThemeManager.instance.headerColor;
			_labelHeader.textAlignment = TextAlignment.Left;
			_spacerText.AddChild(_labelHeader);
			
			// Label text
			_labelText = new NMLabel (Assets.font, string.Empty, Defines.textFontSizeSmall, -1, -1);
			_labelText.shouldDestroyOnRemoveFromStage = false;
			_labelText.textAlignment = TextAlignment.Left;
			_labelText.color = ThemeManager.instance.textColor;
			_spacerText.AddChild(_labelText);
		}
		
		// Redraw
		override public void Redraw (bool shouldForceDirty, bool shouldUpdateDepth)
		{
			base.Redraw(shouldForceDirty, shouldUpdateDepth);
		}
		
		// Destroy
		public void Destroy()
		{
			RemoveFromContainer();
			_instance = null;
		}
		
		// Open
		public bool IsMessageOpen()
		{
			// A message counts as open through Delay, Appearing and Showing, but not while it is
			// disappearing.
			return _message != null && (_message.state ==  MessageStates.Delay ||
										_message.state ==  MessageStates.Appearing ||
										_message.state ==  MessageStates.Showing);
		}
		
		public int GetQueueLength()
		{
			return _messageQueue.Count;
		}
		
		// Add message
		public void AddMessageToQueue(string header, string text, string badgeElement, float badgeScale, float time = 3f)
		{
			// Create new message
			if (!Assets.instance.loaded) {
				return;
			}
			// Pooled objects are reused, so every field is overwritten here.
			Message message = _messagePool.GetObject();
			message.messageType = MessageTypes.Message;
			message.header = header;
			message.text = text;
			message.badgeElement = badgeElement;
			message.badgeScale = badgeScale;
			message.challengeId = null;
			message.time = time;
			message.delay = 0;
			message.state =  MessageStates.Delay;
			
			// Add
			_messageQueue.Add(message);
		}
		
		// Add progress
		public void AddProgressToQueue(string text, float startPercentage, float endPercentage, float delay, float time = 3f)
		{
			// Create new message
			if (!Assets.instance.loaded) {
				return;
			}
			Message message = _messagePool.GetObject();
			message.messageType = MessageTypes.Progress;
			message.header = string.Empty;
			message.text = text;
			message.startPercentage = startPercentage;
			message.endPercentage = endPercentage;
			message.badgeElement = null;
			message.badgeScale = 0;
			message.challengeId = null;
			message.time = time;
			message.delay = delay;
			message.state =  MessageStates.Delay;
			
			// Add
			_messageQueue.Add(message);
		}
		
		// Remove
		public void RemoveMessage()
		{
			if (_message != null)
			{
				// Setting time to 0 makes the message reach Disappearing on the first Showing
				// frame; a message still in Delay or Appearing first finishes those states.
				_message.time = 0;
			}
		}

		// Update
		public void Update(float time)
		{


			// Show message
			if (_message != null)
			{
				switch (_message.state)
				{
					// Delay
					case MessageStates.Delay:
					{
						_progress += time;
						if (_progress >=_message.delay)
						{
							_message.state = MessageStates.Appearing;
							_progress = 0;
						}
						break;
					}
					
					// Appearing
					case MessageStates.Appearing:
					{
						// The bar attaches itself to the message bar stage when it starts
						// appearing, and detaches at the end of Disappearing.
						if (stage == null) {
							BallBlastMain.stageMessageBar.AddChild(this);
						}
						// Scaling time by 5 makes the slide take 0.2 seconds.
						_progress += time * 5;
						_spacerMain.y = Mathf.Lerp(_startY, _endY, NMMath.EaseOutSine(_progress));
						if (_progress >= 1)
						{
							_message.state = MessageStates.Showing;
							_progress = 0;
						}
						break;
					}
					
					// Showing
					case MessageStates.Showing:
					{
						// Time
						_message.time -= time;
						_spacerMain.y = _endY;
						
						// Progress?
						if (_message.messageType ==  MessageTypes.Progress)
						{
							float oldProgress = _progress;
							_progress += time;
							// For progress messages, the count runs from 0.5 to 1 second into
							// Showing. Example: start 20, end 60, progress 0.75 gives an amount of
							// 0.5, which shows "40.0" through N1.
							if (_progress > 0.5 && _progress < 1)
							{
								float percentAmount = (_progress - 0.5f) * 2;
								float percentage = NMMath.Lerp(_message.startPercentage, _message.endPercentage, percentAmount);
								_labelText.text = string.Format (_message.text, percentage.ToString("N1"));
							}
							// Snaps to the exact end value once, on the frame the timer crosses 1.
							if (oldProgress < 1 && _progress >= 1)
							{
								_labelText.text = string.Format(_message.text, _message.endPercentage.ToString("N1"));
							}
						}
					
						if (_message.time <= 0)
						{
							_message.state = MessageStates.Disappearing;
							_progress = 0;
						}
						break;
					}
					
					// Disappearing
					case MessageStates.Disappearing:
					{
						// Move
						_progress += time * 5;
						_spacerMain.y = Mathf.Lerp(_endY, _startY, NMMath.EaseInSine(_progress));
						if (_progress >= 1)
						{
							// Parks the bar off-screen, returns the message to the pool and leaves
							// the stage, so the next Update can start a queued message.
							_spacerMain.y = Futile.screen.height;
							_messagePool.PutObject(_message);
							_message = null;
							RemoveFromContainer();
						}
						break;
					}
				}
			}
			// Show next message
			else if (_messageQueue.Count > 0)
			{
				
				// On demand init
				if (_spacerMain == null) {
					// Nodes are built only when the first message is shown.
					Init ();
				}
				
				// Cleanup
				_spacerMain.RemoveAllChildren();
				_spacerText.RemoveAllChildren();
				_background.RemoveFromContainer();
				_badge.RemoveFromContainer();
				_labelText.RemoveFromContainer();
				_labelHeader.RemoveFromContainer();
				
				//Theme
				_background.color = Color.black;
				_labelText.color = ThemeManager.instance.textColor;
				_labelHeader.color = ThemeManager.instance.headerColor;
			
				// Show message
				_message = _messageQueue[0];
				_messageQueue.Remove(_message);
				_progress = 0;
				
				// Message?
				if (_message.messageType ==  MessageTypes.Message)
				{
			
					// Badge
					_badge.SetElementByName(_message.badgeElement);
					_badge.scale = _message.badgeScale;
					
					// Wrap text
					float maxTextWidth = Futile.screen.width - _badge.width - Defines.GUI_SPACING * 3 - 5;
					
					// Add
					_spacerMain.AddChild(_badge);
					
					_labelHeader.text = _message.header;
					_spacerText.AddChild(_labelHeader);
					
					_labelText.text = _message.text;
					Effects.WrapToFitWidth(_labelText, maxTextWidth);
					_spacerText.AddChild(_labelText);
			
					_spacerText.UpdatePositions();
					// Left-aligns both labels within the text column.
					_labelText.x = -_spacerText.width * 0.5f + _labelText.width * 0.5f;
					_labelHeader.x = -_spacerText.width * 0.5f + _labelHeader.width * 0.5f;
					_spacerMain.AddChild(_spacerText);
				
					// Layout			
					_spacerMain.UpdatePositions();
					
					// Position
					_badge.x = -Futile.screen.halfWidth + _badge.width * 0.5f + Defines.GUI_SPACING;
					// The text column sits to the right of the badge, two spacings away.
					_spacerText.x = _badge.x + _badge.width * 0.5f + _spacerText.width * 0.5f + Defines.GUI_SPACING * 2;
					_background.width = Futile.screen.width;
					_background.height = _spacerMain.height + Defines.GUI_SPACING * 1;
					// Aligns the badge to the top of the bar, one spacing in.
					_badge.y = _spacerMain.height * 0.5f - _badge.height * 0.5f - Defines.GUI_SPACING;
					
					// Move to start
					_startY = Futile.screen.halfHeight + _background.height * 0.5f;
			
					// The end y puts the bar's top edge just below the top safe area; the start y
					// puts the bar fully above the screen.
					_endY = Futile.screen.halfHeight - _background.height * 0.5f - Core.safeAreaTop;
				}
				// Progress?
				else if (_message.messageType ==  MessageTypes.Progress)
				{
					// Add
					_labelText.text = string.Format(_message.text, _message.startPercentage.ToString("N1"));
					_spacerText.AddChild(_labelText);
					_spacerText.UpdatePositions();
					_spacerMain.AddChild(_spacerText);
				
					// Layout			
					_spacerMain.UpdatePositions();
					
					// Position
					_background.width = Futile.screen.width;
					_background.height = _spacerMain.height + Defines.GUI_SPACING * 1;
					_labelText.x = 0;
					
					// Move to start
					_startY = Futile.screen.halfHeight + _background.height * 0.5f;
			
					// Progress bars end flush with the screen top, without subtracting the safe
					// area.
					_endY = Futile.screen.halfHeight - _background.height * 0.5f;
				}
				
				
				
				// Add
				_spacerMain.AddStaticChild(_background);
				_background.MoveToBack();
				// Every message starts its slide from above the screen.
				_spacerMain.y = _startY;
			}
		}
		
		// Singleton
		public static MessageBar instance
		{

		    get
			{
				// Created on first access; the nodes are built later, in Init.
				if (_instance ==  null)
				{
					_instance = new MessageBar();
				}
				return _instance;
		    }

		}
	}
}
