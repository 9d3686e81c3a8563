using System.IO;

namespace MiviTro.Professional.vdCollections
{
	/// <summary>
	/// Base reader record: ReadRecord fills ValueStr and the status for one input line; derived
	/// classes supply the format.
	/// </summary>
	class Record
	{

		public Record(){}

		protected StatusRead mStatus;

		public StatusRead Status
		{
			get
			{
				return this.mStatus;
			}
		}

		public string[] ValueStr;

		/// <summary>
		/// Default consumes nothing and reports Unknown with no values.
		/// </summary>
		public virtual StatusRead ReadRecord(StreamReader  file)
		{
			this.ValueStr = null;
			return StatusRead.Unknown;
		}

		/// <summary>
		/// Values are fixed integers, so their order and numbers must not change if they are stored
		/// or compared as ints.
		/// </summary>
		public enum StatusRead : int
		{
			//No more data (empty line). 
			Empty = 0,
			//Comment line found. 
			Comment = 1,
			//Name or Other information found, means 
			//that a new table has to be  read. 
			NameInfo = 2,
			// End of the file reached. 
			EOF = 3,
			// Data Found 
			Data = 4,
			// Unrecognized Record found 
			Unknown = 5
		}
	}
}
