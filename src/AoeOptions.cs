/*
 * Write-once store of options keyed by an enum, read back through a typed lookup that either falls
 * back to a default or throws.
 */
using System;
using System.Collections.Generic;

public class AoeOptions<TEnum>
    {
		private Dictionary<TEnum, object> options;

		public AoeOptions()
		{
		    options = new Dictionary<TEnum, object>();
		}

		public object this[TEnum option]
		{
			set
			{
				// Setting the same key twice throws, so each option holds a single value.
				try
                {
					options.Add(option, value);
				}
				catch (ArgumentException)
				{
					throw new Exception("AoeEffectOption already exists: " + option);
				}
			}
		}

		/// <summary>
		/// With mustHave, a missing or wrong-typed option throws; without it, result keeps defaultValue
		/// and false is returned.
		/// </summary>
		public bool TryGetOption<T>(TEnum option, out T result, T defaultValue, bool mustHave = false)
		{
			result = defaultValue;
			object value;
			bool found = options.TryGetValue(option, out value);
			if (!found) {
				if (mustHave) 
				{
					throw new Exception("AoeEffect must have option " + option);
				}

				return false;
			}

			// The stored type must match the request: an int stored for a float request fails.
			if (!(value is T)) {
				if (mustHave) 
				{
					throw new Exception("AoeEffect invalid type for option " + option);
				}

				return false;
			}

			result = (T)value;
			return true;
		}
	}
