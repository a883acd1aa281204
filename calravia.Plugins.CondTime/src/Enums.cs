namespace calravia.Plugins.CondTime
{
	/// <summary>
	/// Define the format of the visualization
	/// </summary>
	public enum CondTimeVisualizationFormat
	{
		/// <summary>
		/// Default value
		/// </summary>
		Unknown = -1,

		/// <summary>
		/// hh:mm:ss format
		/// </summary>
		HHMMSS = 0,

		/// <summary>
		/// hh:mm format
		/// </summary>
		HHMM = 1
	}

	/// <summary>
	/// Define the format of the return value
	/// </summary>
	public enum CondTimeReturnFormat
	{
		/// <summary>
		/// Default value
		/// </summary>
		Unknown = -1,

		/// <summary>
		/// hh:mm:ss format
		/// </summary>
		HHMMSS = 0,

		/// <summary>
		/// hh:mm format
		/// </summary>
		HHMM=1,

		/// <summary>
		/// ss number
		/// </summary>
		Seconds=2
	}

	/// <summary>
	/// Describes the mode while CondTimeUtility is executed
	/// </summary>
	public enum Mode
	{
		/// <summary>
		/// Delay Mode
		/// </summary>
		Delay,
		/// <summary>
		/// Hour Mode
		/// </summary>
		Hour,
		/// <summary>
		/// Neither delay nor hour: the texts are looked up without a prefix
		/// </summary>
		notcdt
	}
}
