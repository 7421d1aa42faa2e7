/*
 * Connects .NET handlers for two events, OnError and OnReceived, to a COM object's connection
 * point. The constructor stores the source as an IConnectionPointContainer. The first add runs
 * Init to find the connection point and create the helper list. Each add advises a separate sink
 * helper and records its cookie. Remove unadvises the first matching helper, and Dispose unadvises
 * the rest.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;

namespace Quarinix.Common
{
	/// <summary>
	/// Event provider for IGXEvents events.
	/// </summary>
	internal sealed class IGXEvents_EventProvider : GXEvents, IDisposable
	{
		#region Member variables.

		/// <summary>
		/// Holds one helper per added handler for both events. It is null until Init runs and after
		/// the last remove or Cleanup.
		/// </summary>
		private ArrayList m_aEventSinkHelpers;
		private IConnectionPoint m_ConnectionPoint;
		private IConnectionPointContainer m_ConnectionPointContainer;

		#endregion Member variables.

		#region Constructors and destructors.

		public IGXEvents_EventProvider(object source)
		{
			// Throws InvalidCastException here if source is not an IConnectionPointContainer.
			m_ConnectionPointContainer = (IConnectionPointContainer)source;
		}

		private void Cleanup() 
		{
			int count;
			int index;
			IGXEvents_SinkHelper sinkHelper;

			// Takes the provider's lock while the sinks are unadvised; the accessors themselves do
			// not lock.
			System.Threading.Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint != null)
				{
					count = m_aEventSinkHelpers.Count;
				    index = 0;
				    if (0 < count)
						do
						{
							sinkHelper = (IGXEvents_SinkHelper)m_aEventSinkHelpers[index];
							// Each cookie came from a separate Advise, so each one is unadvised
							// individually.
							m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
							index = index + 1;
						}
						while (index < count);
					// Setting the fields to null lets a later add call Init and subscribe again.
					Marshal.ReleaseComObject(m_ConnectionPoint);
					m_ConnectionPoint = null;
					m_aEventSinkHelpers = null;
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}			
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}

		#endregion Constructors and destructors.

		#region Events callback implementations.

		#region OnError

		/// <summary>
		/// Delegate for IGXEvents::OnError().
		/// </summary>
		/// <param name="ErrorCode">Error code.</param>
		/// <param name="ErrorDescription">Error description.</param>
		public event MediaErrorEventHandler OnError
		{
			add
			{
			    IGXEvents_SinkHelper sinkHelper;
				int cookie;

				if (m_ConnectionPoint == null)
				{
					// Runs only while no connection point is held.
					Init();
				}

				sinkHelper = new IGXEvents_SinkHelper();
				// The cookie returned here is all that remove and Cleanup use to unadvise.
				m_ConnectionPoint.Advise(sinkHelper, out cookie);
				sinkHelper.m_dwCookie = cookie;
				sinkHelper.m_OnErrorDelegate = value;
				m_aEventSinkHelpers.Add(sinkHelper);
			}

			remove
			{
				int index;
				int count;
				IGXEvents_SinkHelper sinkHelper;

				if (m_aEventSinkHelpers != null)
				{
					count = m_aEventSinkHelpers.Count;
					index = 0;
					if (0 < count)
						do
						{
							sinkHelper = (IGXEvents_SinkHelper)m_aEventSinkHelpers[index];
							// Matches only helpers whose error field equals value, compared by
							// target and method.
							if ((sinkHelper.m_OnErrorDelegate != null) && (sinkHelper.m_OnErrorDelegate.Equals(value)))
							{
								m_aEventSinkHelpers.RemoveAt(index);
								m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
								// count was taken before removal, so this releases the connection
								// point only when the removed helper was the last of either event.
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
		/// Delegate for IGXEvents::OnReceived().
		/// </summary>
		/// <param name="MediaComponent">Target component.</param>
		/// <param name="SenderInfo">Sender information. If sender information is unknown (SerialPort) this is null.</param>
		/// <param name="Data">Received data. Data type depends on component media type.</param>
		public event MediaReceivedEventHandler OnReceived
		{
			// Same pattern as OnError; the handler is stored in the received-data field.
			add
			{
			    IGXEvents_SinkHelper sinkHelper;
				int cookie;

				if (m_ConnectionPoint == null)
				{
					Init();
				}

				sinkHelper = new IGXEvents_SinkHelper();
				m_ConnectionPoint.Advise(sinkHelper, out cookie);
				sinkHelper.m_dwCookie = cookie;
				sinkHelper.m_OnReceivedDelegate = value;
				m_aEventSinkHelpers.Add(sinkHelper);
			}

			remove
			{
				int index;
				int count;
				IGXEvents_SinkHelper sinkHelper;

				if (m_aEventSinkHelpers != null)
				{
					count = m_aEventSinkHelpers.Count;
					index = 0;
					if (0 < count)
						do
						{
							sinkHelper = (IGXEvents_SinkHelper)m_aEventSinkHelpers[index];
							// Only the first matching helper is removed, so a handler added twice
							// needs two removes.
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
							index = index + 1;
						}
						while (index < count);
				}
			}
		}

		#endregion
		#endregion // Events callback implementations.

		#region private void Init()
		/// <summary>
		/// Called only from the add accessors, and only while m_ConnectionPoint is null.
		/// </summary>
		private void Init()
		{
			byte[] GUIDByte = null;
			IConnectionPoint point = null;
			
			GUIDByte = new byte[16];
			GUIDByte[0] = 145;
			GUIDByte[1] = 254;
			GUIDByte[2] = 17;
			GUIDByte[3] = 94;
			GUIDByte[4] = 48;
			GUIDByte[5] = 196;
			GUIDByte[6] = 212;
			GUIDByte[7] = 17;
			GUIDByte[8] = 142;
			GUIDByte[9] = 251;
			GUIDByte[10] = 0;
			GUIDByte[11] = 160;
			GUIDByte[12] = 36;
			GUIDByte[13] = 171;
			GUIDByte[14] = 20;
			GUIDByte[15] = 152;
			Guid riid = new Guid(GUIDByte);
			// Throws COMException if the container has no such point, leaving both fields
			// unchanged.
			m_ConnectionPointContainer.FindConnectionPoint(ref riid, out point);
			m_ConnectionPoint = point;
			m_aEventSinkHelpers = new ArrayList();
		}
		#endregion

		/// <summary>
		/// IDisposable.Dispose implementation.
		/// </summary>
		protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Only disposing true unadvises; false does nothing.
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
			GC.SuppressFinalize(this);
		}
	}
}
