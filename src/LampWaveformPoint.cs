using System;

/// <summary>
/// A point of the waveform for the lamp. The lamp waveform consists of a series of these
/// points.
/// </summary>
public class LampWaveformPoint
{
	#region Private Instance Variables
	
	private double	time;
	private double	amplitude;	// Range if [0.0 1.0] inclusive
	
	#endregion
	#region Constructor(s)
	/// <summary>
	/// The default point is at time 0 with full amplitude.
	/// </summary>
	public LampWaveformPoint()
	{
		this.time = 0;
		this.amplitude = 1;
	}
	
	public LampWaveformPoint(double time, double amplitude)
	{
		this.time = time;
		this.amplitude = amplitude;
	}
	#endregion
	#region Public Properties
	public double Time
	{
		get { return this.time; }
		
		set { this.time = value; }
	}

	public double Amplitude
	{
		get { return this.amplitude; }
		
		set { this.amplitude = value; }
	}
	#endregion
}
