/*
 * Connects .NET handlers to a COM object's outgoing event interface through connection points. The
 * constructor only stores the source as an IConnectionPointContainer. The first handler added for
 * any of the seven events runs Init, which finds one connection point and creates the sink-helper
 * list that all events share. Each add advises a new helper that holds one handler and its cookie.
 * Each remove unadvises the first matching helper and releases the connection point when that
 * helper was the only one. Dispose unadvises whatever is still registered.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;

namespace Quarinix.Common
{
	/// <summary>
	/// Event provider for IGXEvents2 events.
	/// </summary>
	internal sealed class IGXEvents2_EventProvider : GXEvents2, IDisposable
	{
		#region Member variables.

		/// <summary>
		/// Holds one helper per added handler across all seven events. It is null before Init and
		/// again after the last remove or Cleanup.
		/// </summary>
		public ArrayList m_aEventSinkHelpers;
		/// <summary>
		/// A null value here is the signal the add accessors use to call Init.
		/// </summary>
		public IConnectionPoint m_ConnectionPoint;
		public IConnectionPointContainer m_ConnectionPointContainer;

		#endregion Member variables.

		#region Constructors and destructors.

		public IGXEvents2_EventProvider(object source)
		{
			// The cast throws InvalidCastException if source does not implement
			// IConnectionPointContainer. No connection point is looked up until the first add.
			m_ConnectionPointContainer = (IConnectionPointContainer)source;
		}

		private void Cleanup() {
			
			int count;
			int index;
			IGXEvents2_SinkHelper sinkHelper;

            // The lock is on this instance, and the event accessors take no lock.
            System.Threading.Monitor.Enter(this);
			try
			{
				// Null means nothing is advised, so a second Dispose finds null and does nothing.
				if (m_ConnectionPoint != null)
				{
					count = m_aEventSinkHelpers.Count;
                    index = 0;
                    // The guard lets an empty list go straight to releasing the connection point.
                    if (0 < count)
                        do
                        {
                            sinkHelper = (IGXEvents2_SinkHelper)m_aEventSinkHelpers[index];
                            // Each handler was advised with its own cookie, so every cookie is
                            // unadvised before the release below.
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            index = index + 1;
                        }
                        while (index < count);
                    // After this, the next add finds a null connection point and calls Init, which
                    // starts a fresh subscription.
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
				}
			}
			catch (Exception ex)
			{
				// If an Unadvise fails, the exception propagates and the finally still exits the
				// lock. The fields keep their values.
				throw ex;
			}			
            finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}

		#endregion Constructors and destructors.

		#region Events callback implementations.

		#region OnAcceptClient

		/// <summary>
		/// Delegate for IGXEvents2::OnAcceptClient().
		/// </summary>
		/// <param name="MediaComponent">Create empty component for new incoming connection for uses to define component settings.</param>
		/// <param name="Accept">Should connection be accepted on not.</param>
		/// <param name="Info">Connection settings information.</param>
		public event MediaAcceptClientEventHandler OnAcceptClient
		{
			// Each add creates its own sink, so adding the same handler twice registers two sinks
			// with two cookies.
			add
			{
			    IGXEvents2_SinkHelper sinkHelper;
				int cookie;

				// Runs only on the first add, or on the first add after the connection point was
				// released.
				if (m_ConnectionPoint == null)
				{
					Init();
				}

				sinkHelper = new IGXEvents2_SinkHelper();
				// Advise runs before the helper is added to the list, so if Advise throws, the
				// list is unchanged.
				m_ConnectionPoint.Advise(sinkHelper, out cookie);
				// The cookie is the only handle that remove and Cleanup have for unadvising this
				// sink.
				sinkHelper.m_dwCookie = cookie;
				sinkHelper.m_OnAcceptClientDelegate = value;
				m_aEventSinkHelpers.Add(sinkHelper);
			}

			// Removing a handler that was never added, or removing after the list was cleared,
			// changes nothing.
			remove
			{
				int index;
				int count;
				IGXEvents2_SinkHelper sinkHelper;

				if (m_aEventSinkHelpers != null)
				{
					count = m_aEventSinkHelpers.Count;
					index = 0;
					if (0 < count)
						do
						{
							sinkHelper = (IGXEvents2_SinkHelper)m_aEventSinkHelpers[index];
							// Only this event's delegate field is compared, so helpers created by
							// other events' add accessors are skipped.
							if ((sinkHelper.m_OnAcceptClientDelegate != null) && (sinkHelper.m_OnAcceptClientDelegate.Equals(value)))
							{
								// The loop breaks right after RemoveAt, so the shifted indices are
								// never read.
								m_aEventSinkHelpers.RemoveAt(index);
								m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
								// count was read before RemoveAt, so this is true when the removed
								// helper was the only one. With count 1 the connection point is
								// released; with count 3 two helpers remain and it stays.
								if (count <= 1)
								{
									Marshal.ReleaseComObject(m_ConnectionPoint);
									m_ConnectionPoint = null;
									m_aEventSinkHelpers = null;
								}
								// Only the first match is removed, so a handler added twice needs
								// two removes.
								break;
							}
							index = index + 1;
						}
						while (index < count);
				}
			}
		}

		#endregion

		#region OnClientConnected

		/// <summary>
		/// Delegate for IGXEvents2::OnClientConnected().
		/// </summary>
		/// <param name="MediaComponent">Connected media component.</param>
		/// <param name="Info">Connection settings information.</param>
		public event MediaClientConnectedEventHandler OnClientConnected
		{
			// Follows the same pattern as OnAcceptClient, but the helper stores the handler in its
			// connected-client field.
			add
			{
			    IGXEvents2_SinkHelper sinkHelper;
				int cookie;

				if (m_ConnectionPoint == null)
				{
					Init();
				}

				sinkHelper = new IGXEvents2_SinkHelper();
				m_ConnectionPoint.Advise(sinkHelper, out cookie);
				sinkHelper.m_dwCookie = cookie;
				sinkHelper.m_OnClientConnectedDelegate = value;
				m_aEventSinkHelpers.Add(sinkHelper);
			}

			remove
			{
				int index;
				int count;
				IGXEvents2_SinkHelper sinkHelper;

				if (m_aEventSinkHelpers != null)
				{
					count = m_aEventSinkHelpers.Count;
					index = 0;
					if (0 < count)
						do
						{
							sinkHelper = (IGXEvents2_SinkHelper)m_aEventSinkHelpers[index];
							// Delegate.Equals compares target and method, so a new delegate over
							// the same method and object still matches.
							if ((sinkHelper.m_OnClientConnectedDelegate != null) && (sinkHelper.m_OnClientConnectedDelegate.Equals(value)))
							{
								m_aEventSinkHelpers.RemoveAt(index);
								m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
								// count includes helpers of every event. Removing the only
								// OnClientConnected handler while an OnError handler remains keeps
								// the connection point.
								if (count <= 1)
								{
									Marshal.ReleaseComObject(m_ConnectionPoint);
									m_ConnectionPoint = null;
									m_aEventSinkHelpers = null;
								}
								break;
							}
							index = index + 1;
						}
						while (index < count);
				}
			}
		}

		#endregion

		#region OnClientDisconnected

		/// <summary>
		/// Delegate for IGXEvents2::OnClientDisconnected().
		/// </summary>
		/// <param name="Client">Disconnected client.</param>
		/// <param name="Reason">Reason for disconnection. Reason explains whether the media client component is removed by error or via remove command.</param>
		public event MediaClientDisconnectedEventHandler OnClientDisconnected
		{
			// Same subscription pattern; only the delegate field set on the helper differs.
			add
			{
			    IGXEvents2_SinkHelper sinkHelper;
				int cookie;

				if (m_ConnectionPoint == null)
				{
					Init();
				}

				sinkHelper = new IGXEvents2_SinkHelper();
				m_ConnectionPoint.Advise(sinkHelper, out cookie);
				sinkHelper.m_dwCookie = cookie;
				// Only this field is assigned, which is how the remove accessor below tells this
				// event's helpers apart.
				sinkHelper.m_OnClientDisconnectedDelegate = value;
				m_aEventSinkHelpers.Add(sinkHelper);
			}

			remove
			{
				int index;
				int count;
				IGXEvents2_SinkHelper sinkHelper;

				if (m_aEventSinkHelpers != null)
				{
					count = m_aEventSinkHelpers.Count;
					index = 0;
					if (0 < count)
						do
						{
							sinkHelper = (IGXEvents2_SinkHelper)m_aEventSinkHelpers[index];
							if ((sinkHelper.m_OnClientDisconnectedDelegate != null) && (sinkHelper.m_OnClientDisconnectedDelegate.Equals(value)))
							{
								m_aEventSinkHelpers.RemoveAt(index);
								// Unadvise uses the cookie that was stored when this handler was
								// added.
								m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
								if (count <= 1)
								{
									Marshal.ReleaseComObject(m_ConnectionPoint);
									m_ConnectionPoint = null;
									m_aEventSinkHelpers = null;
								}
								break;
							}
							index = index + 1;
						}
						while (index < count);
				}
			}
		}

		#endregion

		#region OnDirty

		/// <summary>
		/// Delegate for IGXEvents2::OnDirty().
		/// </summary>
		public event MediaDirtyEventHandler OnDirty
		{
			// Shares the connection point and helper list with the other six events.
			add
			{
			    IGXEvents2_SinkHelper sinkHelper;
				int cookie;

				if (m_ConnectionPoint == null)
				{
					Init();
				}

				sinkHelper = new IGXEvents2_SinkHelper();
				m_ConnectionPoint.Advise(sinkHelper, out cookie);
				sinkHelper.m_dwCookie = cookie;
				sinkHelper.m_OnDirtyDelegate = value;
				m_aEventSinkHelpers.Add(sinkHelper);
			}

			remove
			{
				int index;
				int count;
				IGXEvents2_SinkHelper sinkHelper;

				if (m_aEventSinkHelpers != null)
				{
					count = m_aEventSinkHelpers.Count;
					index = 0;
					if (0 < count)
						do
						{
							sinkHelper = (IGXEvents2_SinkHelper)m_aEventSinkHelpers[index];
							if ((sinkHelper.m_OnDirtyDelegate != null) && (sinkHelper.m_OnDirtyDelegate.Equals(value)))
							{
								m_aEventSinkHelpers.RemoveAt(index);
								m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
								if (count <= 1)
								{
									// After this release, adding a handler to any event triggers
									// Init again.
									Marshal.ReleaseComObject(m_ConnectionPoint);
									m_ConnectionPoint = null;
									m_aEventSinkHelpers = null;
								}
								break;
							}
							index = index + 1;
						}
						while (index < count);
				}
			}
		}

		#endregion

		#region OnError

		/// <summary>
		/// Delegate for IGXEvents2::OnError().
		/// </summary>
		/// <param name="ErrorCode">Error code.</param>
		/// <param name="ErrorDescription">Error description.</param>
		public event MediaErrorEventHandler OnError
		{
			// Same pattern; the handler is stored in the helper's error field.
			add
			{
			    IGXEvents2_SinkHelper sinkHelper;
				int cookie;

				if (m_ConnectionPoint == null)
				{
					Init();
				}

				sinkHelper = new IGXEvents2_SinkHelper();
				m_ConnectionPoint.Advise(sinkHelper, out cookie);
				sinkHelper.m_dwCookie = cookie;
				sinkHelper.m_OnErrorDelegate = value;
				m_aEventSinkHelpers.Add(sinkHelper);
			}

			remove
			{
				int index;
				int count;
				IGXEvents2_SinkHelper sinkHelper;

				if (m_aEventSinkHelpers != null)
				{
					count = m_aEventSinkHelpers.Count;
					index = 0;
					if (0 < count)
						do
						{
							sinkHelper = (IGXEvents2_SinkHelper)m_aEventSinkHelpers[index];
							// A handler added to a different event never matches here, even if it
							// is the same delegate object.
							if ((sinkHelper.m_OnErrorDelegate != null) && (sinkHelper.m_OnErrorDelegate.Equals(value)))
							{
								m_aEventSinkHelpers.RemoveAt(index);
								m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
								if (count <= 1)
								{
									Marshal.ReleaseComObject(m_ConnectionPoint);
									m_ConnectionPoint = null;
									m_aEventSinkHelpers = null;
								}
								break;
							}
							index = index + 1;
						}
						while (index < count);
				}
			}
		}

		#endregion

		#region OnMediaStateChange

		/// <summary>
		/// Delegate for IGXEvents2::OnMediaStateChange().
		/// </summary>
		/// <param name="MediaComponent">Changed component.</param>
		/// <param name="Action">Action that was made.</param>
		/// <param name="Info">Settings info.</param>
		public event MediaStateChangeEventHandler OnMediaStateChange
		{
			// Same pattern; the handler is stored in the helper's state-change field.
			add
			{
			    IGXEvents2_SinkHelper sinkHelper;
				int cookie;

				if (m_ConnectionPoint == null)
				{
					Init();
				}

				sinkHelper = new IGXEvents2_SinkHelper();
				m_ConnectionPoint.Advise(sinkHelper, out cookie);
				sinkHelper.m_dwCookie = cookie;
				sinkHelper.m_OnMediaStateChangeDelegate = value;
				m_aEventSinkHelpers.Add(sinkHelper);
			}

			remove
			{
				int index;
				int count;
				IGXEvents2_SinkHelper sinkHelper;

				if (m_aEventSinkHelpers != null)
				{
					count = m_aEventSinkHelpers.Count;
					index = 0;
					if (0 < count)
						do
						{
							sinkHelper = (IGXEvents2_SinkHelper)m_aEventSinkHelpers[index];
							if ((sinkHelper.m_OnMediaStateChangeDelegate != null) && (sinkHelper.m_OnMediaStateChangeDelegate.Equals(value)))
							{
								m_aEventSinkHelpers.RemoveAt(index);
								m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
								// Uses the count taken before removal: a list of 2 keeps the
								// connection point and a list of 1 releases it.
								if (count <= 1)
								{
									Marshal.ReleaseComObject(m_ConnectionPoint);
									m_ConnectionPoint = null;
									m_aEventSinkHelpers = null;
								}
								break;
							}
							index = index + 1;
						}
						while (index < count);
				}
			}
		}

		#endregion

		#region OnReceived

		/// <summary>
		/// Delegate for IGXEvents2::OnReceived().
		/// </summary>
		/// <param name="MediaComponent">Target component.</param>
		/// <param name="SenderInfo">Sender information. If sender information is unknown (SerialPort) this is null.</param>
		/// <param name="Data">Received data. Data type depends on component media type.</param>
		public event MediaReceivedEventHandler OnReceived
		{
			// Same pattern; the handler is stored in the helper's received-data field.
			add
			{
			    IGXEvents2_SinkHelper sinkHelper;
				int cookie;

				if (m_ConnectionPoint == null)
				{
					Init();
				}

				sinkHelper = new IGXEvents2_SinkHelper();
				m_ConnectionPoint.Advise(sinkHelper, out cookie);
				sinkHelper.m_dwCookie = cookie;
				sinkHelper.m_OnReceivedDelegate = value;
				m_aEventSinkHelpers.Add(sinkHelper);
			}

			remove
			{
				int index;
				int count;
				IGXEvents2_SinkHelper sinkHelper;

				if (m_aEventSinkHelpers != null)
				{
					count = m_aEventSinkHelpers.Count;
					index = 0;
					if (0 < count)
						do
						{
							sinkHelper = (IGXEvents2_SinkHelper)m_aEventSinkHelpers[index];
							if ((sinkHelper.m_OnReceivedDelegate != null) && (sinkHelper.m_OnReceivedDelegate.Equals(value)))
							{
								m_aEventSinkHelpers.RemoveAt(index);
								m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
								if (count <= 1)
								{
									Marshal.ReleaseComObject(m_ConnectionPoint);
									m_ConnectionPoint = null;
									m_aEventSinkHelpers = null;
								}
								break;
							}
							// Runs only for helpers that did not match, so the loop ends after
							// count entries at most.
							index = index + 1;
						}
						while (index < count);
				}
			}
		}

		#endregion
		#endregion // Events callback implementations.

		#region public void Init()
		/// <summary>
		/// Builds the event interface ID from 16 bytes, asks the container for that connection
		/// point and starts an empty helper list. FindConnectionPoint throws COMException on
		/// failure, before either field is set.
		/// </summary>
		public void Init()
		{
            byte[] GUIDByte = null;
			IConnectionPoint point = null;
			
            GUIDByte = new byte[16];
            GUIDByte[0] = 153;
            GUIDByte[1] = 77;
            GUIDByte[2] = 32;
            GUIDByte[3] = 58;
            GUIDByte[4] = 2;
            GUIDByte[5] = 100;
            GUIDByte[6] = 49;
            GUIDByte[7] = 66;
            GUIDByte[8] = 162;
            GUIDByte[9] = 78;
            GUIDByte[10] = 88;
            GUIDByte[11] = 16;
            GUIDByte[12] = 124;
            GUIDByte[13] = 172;
            GUIDByte[14] = 111;
            GUIDByte[15] = 184;
            
            // Guid(byte[]) requires exactly 16 bytes.
            Guid riid = new Guid(GUIDByte);
			m_ConnectionPointContainer.FindConnectionPoint(ref riid, out point);
			m_ConnectionPoint = point;
			// A new list replaces any previous one, which is why the accessors call Init only
			// while m_ConnectionPoint is null.
			m_aEventSinkHelpers = new ArrayList();
		}
		#endregion

		/// <summary>
		/// IDisposable.Dispose implementation.
		/// </summary>
		protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// With false nothing is released; only the true path unadvises the sinks.
			if (disposing)
			{
				Cleanup();
			}
		}

		/// <summary>
		/// Dispose. 
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// Cleanup has already unadvised everything, so finalization is suppressed.
			GC.SuppressFinalize(this);
		}
	}
}
