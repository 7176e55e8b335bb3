using Lunar.Core;
using Lunar.Utils;
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Lunar.Graphics
{
	public class DayNightCycle
	{
		private float _timeOfDay;
		private LightManager _lightManager;
		private string _lutFolder;
		private Color32[] _baseColors;

		/// <summary>
		/// Reads the LUT of each part of the day from lutFolder (a Resources path) and applies them
		/// to the light manager's palettes.
		/// </summary>
		public DayNightCycle(LightManager lightManager, string lutFolder)
		{
			_lightManager = lightManager;
			_lutFolder = lutFolder;
			// Reading the background colour loads the palettes.
			var background = lightManager.BackgroundColor;
			_baseColors = (Color32[])lightManager.GetPalette(Palette.Layer.A).Colors.Clone();
			LoadLUTs();
		}

		/// <summary>
		/// Time in hours.
		/// </summary>
		public float TimeOfDay
		{
			get
			{
				return _timeOfDay;
			}

			set
			{
				_timeOfDay = value;
				UpdatePalette();
			}
		}
		
		private void UpdatePalette()
		{
			// Find the current slot
			TimeSlot slot = null;
			float distance = 0.0f;
			int lastID = timeSlots.Count - 1;

			for (int n = 0; n < timeSlots.Count; n++)
			{
				// The last slot catches any time no earlier slot matched, including times outside
				// 0..24, so distance can leave 0..1: 25 gives 2.
				var ts = timeSlots[n];
				// Determine if we are in this timeslot
				if ((TimeOfDay >= ts.startTime && TimeOfDay < ts.endTime) || n == lastID)
				{
					// E.g. 6.5 in the 6..7 slot gives 0.5.
					slot = ts;
					// Find the distance to start/end of slot:
					// d = tD / endT - startT

					distance = (TimeOfDay - ts.startTime) / (ts.endTime - ts.startTime);
					break;
				}
			}

			// A timeslot is found, look up the information for both parts of the day
			var lutSrc = partOfDayInfo[slot.partA];
			var lutDst = partOfDayInfo[slot.partB];

			_lightManager.sunIntensity = Mathf.Lerp(lutSrc.sunIntensity, lutDst.sunIntensity, distance);
			_lightManager.ForEachPalette(palette =>
			{
				for (int n = 0; n < lutSrc.colors.Length; n++)
					palette.SetShade((Lunar.Sprites.Hue)(n / Palette.ShadeCount), n % Palette.ShadeCount, Color.Lerp(lutSrc.colors[n], lutDst.colors[n], distance));
			});
		}
		
		private List<TimeSlot> timeSlots = new List<TimeSlot>();
		private Dictionary<PartOfDay, PartOfDayInfo> partOfDayInfo = new Dictionary<PartOfDay, PartOfDayInfo>();

		/// <summary>
		/// Loads all parts of the day and defines the time slots for 24 hours.
		/// </summary>
		private void LoadLUTs()
		{
			LoadPartOfDay(PartOfDay.Sunrise, 0f, -0.5f);
			LoadPartOfDay(PartOfDay.Default, 0f, -0.5f);
			LoadPartOfDay(PartOfDay.Sunset, 0f, -0.5f);
			LoadPartOfDay(PartOfDay.Evening, -1f, -0.5f);
			LoadPartOfDay(PartOfDay.Moonlight, -1f, -1f);
			LoadPartOfDay(PartOfDay.Night, -1f, -1f);

			// Build the timeslots for the cycle:
			timeSlots.Add(new TimeSlot(0.0f, 6.0f, PartOfDay.Night, PartOfDay.Night));
			// Slots run end to end over 0..24 with each end exclusive and equal to the next start.
			timeSlots.Add(new TimeSlot(6.0f, 7.0f, PartOfDay.Night, PartOfDay.Sunrise));
			timeSlots.Add(new TimeSlot(7.0f, 8.0f, PartOfDay.Sunrise, PartOfDay.Default));

			timeSlots.Add(new TimeSlot(8.0f, 19.0f, PartOfDay.Default, PartOfDay.Default));

			timeSlots.Add(new TimeSlot(19.0f, 20.0f, PartOfDay.Default, PartOfDay.Sunset));
			timeSlots.Add(new TimeSlot(20.0f, 21.0f, PartOfDay.Sunset, PartOfDay.Evening));
			timeSlots.Add(new TimeSlot(21.0f, 23.0f, PartOfDay.Evening, PartOfDay.Evening));

			timeSlots.Add(new TimeSlot(23.0f, 24.0f, PartOfDay.Evening, PartOfDay.Night));
		}
		
		private void LoadPartOfDay(PartOfDay part, float lightOfs, float shadowOfs)
		{
			// E.g. lightOfs -1 gives a shift of about -0.167, and shadowOfs -0.5 gives a greyShift
			// of about 0.417.
			float shift = lightOfs * 1.0f / 6.0f;
			float greyShift = 0.5f + shadowOfs * 1.0f / 6.0f;

			string name = part.ToString().ToLower();
			var lut = Resources.Load<Texture2D>(_lutFolder + "/" + name);
			partOfDayInfo[part] = new PartOfDayInfo(_baseColors, lut, 1.0f + shift, greyShift);
		}
	}

	/// <summary>
	/// Defines a timeslot to handle the transition between two palettes, from/to.
	/// </summary>
	public class TimeSlot
	{
		public PartOfDay partA;
		public PartOfDay partB;

		public float startTime;
		public float endTime;

		public TimeSlot(float startTime, float endTime, PartOfDay partA, PartOfDay partB)
		{
			this.startTime = startTime;
			this.endTime = endTime;
			this.partA = partA;
			this.partB = partB;
		}
	}

	public class PartOfDayInfo
	{
		public Color32[] colors;

		public float sunIntensity;
		public float shadowIntensity;

		/// <summary>
		/// Each base colour is passed through the LUT once, index for index.
		/// </summary>
		public PartOfDayInfo(Color32[] baseColors, Texture2D LUT, float sunIntensity, float shadowIntensity)
		{
			colors = new Color32[baseColors.Length];
			for (int i = 0; i < colors.Length; i++)
			{
				colors[i] = MathUtils.LUTTransform(baseColors[i], LUT);
			}

			this.sunIntensity = sunIntensity;
			this.shadowIntensity = shadowIntensity;
		}
	}


}
