/*
 * Event argument types for socket events. The base type holds a socket number. The data subclass
 * carries a collection of received raw touch blobs plus two integer counters, each exposed through
 * a read-only property.
 */
using System;
using System.Collections.ObjectModel;

namespace RALNOLIO.Multitouch.Client
{
	internal partial class DataReceivedEventArgs : SocketEventArgs
	{
		/// <summary>
		/// Stores the caller's collection reference, so the getter returns that same object rather
		/// than a copy.
		/// </summary>
		private Collection<RawBlob> _touchRawPoints;

		private int _getFirstEleNumber;
		private int _delegatedCount;
		
		public DataReceivedEventArgs(Collection<RawBlob> touchRawPoints, int firstEN, int delCount)
			: base(null) {
			this._touchRawPoints = touchRawPoints;
			this._getFirstEleNumber = firstEN;
			this._delegatedCount = delCount;
		}
		
		public Collection<RawBlob> TouchRawPoints {
			get {
				return this._touchRawPoints;
			}
		}
		
		public int GetFirstEleNumber { 
			get { 
				return this._getFirstEleNumber; 
			} 
		}
		
		public int DelegatedCount { 
			get { 
				return this._delegatedCount; 
			} 
		}
		
	}
	
	internal partial class SocketEventArgs : EventArgs
	{
		private int _socketNumber;

		public SocketEventArgs(int socketNumber) {
			this._socketNumber = socketNumber;
		}
		
		public int SocketNumber { 
			get { 
				return this._socketNumber; 
			} 
		}
		
	}
}
