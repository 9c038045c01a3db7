/*
 * ErrorList.cs
 * A mechanism for stacking error messages and getting them off the stack in order.
 */

using System;

namespace ClearTerminal {
	
	/// <summary>
	/// Fixed-capacity ring of messages; index always points at the newest one, so the visible error
	/// is the most recent and dismissing walks back to older ones.
	/// </summary>
	internal class ErrorList {
		
		private int index;
		private int numErrors;	// no need to intialize to zero
		private int maxErrors;
		private string[] errStringArr;
		
		public ErrorList(int maximumErrorCount) {
			if(maximumErrorCount < 1) {
				throw new ArgumentOutOfRangeException();
			}
			
			errStringArr = new string[maximumErrorCount];
			maxErrors = maximumErrorCount;
			numErrors = 0;
		}
		
		public string CurrentError {
			get {
				if(numErrors < 1) {
					return "";
				}
				return errStringArr[index];
			}
		}
		
		public int NumErrors {
			get {
				return numErrors;
			}
		}
		
		public void DismissOneError() {
			if(numErrors < 1) {
				return;
			}
			numErrors--;
			// Step back to the previous message, wrapping from slot 0 to the last slot.
			index--;
			if(index < 0) {
				index = maxErrors - 1;
			}
		}
		
		public void DismissAllErrors() {
			// Slots are left as they are; with the count at zero nothing older can be reached
			// again.
			numErrors = 0;
		}
		
		public void AddError(string errMsg) {
			if(errMsg == null) {
				throw new ArgumentNullException();
			}
			// Once full, the count stops growing and the new message overwrites the oldest slot.
			if(numErrors < maxErrors) {
				numErrors++;
			}
			index++;
			if(index >= maxErrors) {
				index = 0;
			}
			errStringArr[index] = errMsg;
		}
	} // end class
}
