/*
 * Models PvP league rooms and status data read from JSON objects. Room.FromJson copies each known
 * key that is present and keeps the constructor defaults, empty arrays or zero, for any key that
 * is absent. ToJson writes the same keys back in the same shape. GetDisappearedUsers and
 * GetAppearedUsers compare this room with an earlier snapshot by user id and return either nicks
 * or ids. Both return empty lists when there is no earlier room or its Ends value differs.
 * StatusData reads a smaller set of keys in the same way.
 */
using System.Linq;
using Newtonsoft.Json.Linq;

public class Room
{
	/// <summary>
	/// Instances come only from FromJson. Empty arrays keep the user comparisons and ToJson working
	/// when keys are missing. CurUserLostTo is left null here, which is why ToJson substitutes an
	/// empty array for it.
	/// </summary>
	private Room()
	{
		UserIds = new string[0];
		Nicks = new string[0];
		Medals = new int[0];
		CurUserMedals = new int[0];
		DogTagsToMe = new int[0];
		DogTagsFromMe = new int[0];
		NewUsers = new int[0];
		PromotedUsers = new System.Collections.Generic.List<string>();
	}

	public int League { get; private set; }

	public int Ends { get; private set; }

	public string[] UserIds { get; private set; }

	public string[] Nicks { get; private set; }

	public int[] Medals { get; private set; }

	/// <summary>
	/// Defaults to 0 when the key is absent.
	/// </summary>
	public int CurUserIdx { get; private set; }

	public int[] CurUserMedals { get; private set; }

	public int[] CurUserLostTo { get; private set; }

	public int Size { get; private set; }

	public int MinPromotePlace { get; private set; }

	public int MaxLeague { get; private set; }

	/// <summary>
	/// These four members are not read or written by FromJson or ToJson. Callers assign them
	/// directly.
	/// </summary>
	public int[] DogTagsToMe { get; set; }

	public int[] DogTagsFromMe { get; set; }

	public int[] NewUsers { get; set; }

	public System.Collections.Generic.List<string> PromotedUsers { get; set; }

    public static Room FromJson(JObject room)
    {
        var result = new Room();
        JToken val;
        // Every key is optional. ToObject throws if a present value cannot convert to the target
        // type.
        if (room.TryGetValue("League", out val))
        {
            result.League = val.ToObject<int>();
        }
        if (room.TryGetValue("Ends", out val))
        {
            result.Ends = val.ToObject<int>();
        }
        if (room.TryGetValue("UserIds", out val))
        {
            result.UserIds = val.ToObject<string[]>();
        }
        if (room.TryGetValue("Nicks", out val))
        {
            result.Nicks = val.ToObject<string[]>();
        }
        if (room.TryGetValue("Medals", out val))
        {
            result.Medals = val.ToObject<int[]>();
        }
        if (room.TryGetValue("CurUserIdx", out val))
        {
            result.CurUserIdx = val.ToObject<int>();
        }
        if (room.TryGetValue("CurUserMedals", out val))
        {
            result.CurUserMedals = val.ToObject<int[]>();
        }
        if (room.TryGetValue("CurUserLostTo", out val))
        {
            result.CurUserLostTo = val.ToObject<int[]>();
        }
        if (room.TryGetValue("Size", out val))
        {
            result.Size = val.ToObject<int>();
        }
        if (room.TryGetValue("MinPromotePlace", out val))
        {
            result.MinPromotePlace = val.ToObject<int>();
        }
        if (room.TryGetValue("MaxLeague", out val))
        {
            result.MaxLeague = val.ToObject<int>();
        }
        return result;
    }

    public enum UsersGetOption
    {
        Nick,
        UserId
    }

    /// <summary>
    /// Returns users that were in previousRoom but are no longer in this room. For example,
    /// previous ids [a, b, c] and current ids [a, c] give [b], or b's nick when option is Nick.
    /// Nicks is indexed in parallel with UserIds, so it must be at least as long. Contains is a
    /// linear scan, so the cost grows with the product of the two room sizes.
    /// </summary>
    public System.Collections.Generic.List<string> GetDisappearedUsers(Room previousRoom, UsersGetOption option)
	{
		if (previousRoom == null)
		{
			return new System.Collections.Generic.List<string>();
		}
		// A different Ends value is treated as a different room, so no difference is reported.
		if (this.Ends != previousRoom.Ends)
		{
			return new System.Collections.Generic.List<string>();
		}
		var disappearedUsers = new System.Collections.Generic.List<string>();
		for (int i = 0; i < previousRoom.UserIds.Length; i++)
		{
			if (!this.UserIds.Contains(previousRoom.UserIds[i]))
			{
				switch (option)
				{
					case UsersGetOption.Nick :
					{
						disappearedUsers.Add(previousRoom.Nicks[i]);
						break;
					}
					case UsersGetOption.UserId :
					{
						disappearedUsers.Add(previousRoom.UserIds[i]);
						break;
					}
				}
			}
		}
		return disappearedUsers;
	}

	/// <summary>
	/// This is the mirror of GetDisappearedUsers. It returns ids in this room that previousRoom
	/// lacks, reading Nicks by the same index as UserIds.
	/// </summary>
	public System.Collections.Generic.List<string> GetAppearedUsers(Room previousRoom, UsersGetOption option)
	{
		if (previousRoom == null)
		{
			return new System.Collections.Generic.List<string>();
		}
		// As in GetDisappearedUsers, a change of Ends yields an empty list instead of a full
		// room's worth of newcomers.
		if (this.Ends != previousRoom.Ends)
		{
			return new System.Collections.Generic.List<string>();
		}
		System.Collections.Generic.List<string> appearedUsers = new System.Collections.Generic.List<string>();
		for (int i = 0; i < this.UserIds.Length; i++)
		{
			if (!previousRoom.UserIds.Contains(this.UserIds[i]))
			{
				switch (option)
				{
					case UsersGetOption.Nick :
					{
						appearedUsers.Add(this.Nicks[i]);
						break;
					}
					case UsersGetOption.UserId :
					{
						appearedUsers.Add(this.UserIds[i]);
						break;
					}
				}
			}
		}
		return appearedUsers;
	}

    /// <summary>
    /// Writes back exactly the keys FromJson reads, so the result can be passed to FromJson again.
    /// DogTags, NewUsers and PromotedUsers are not included.
    /// </summary>
    public Newtonsoft.Json.Linq.JObject ToJson()
    {
        Newtonsoft.Json.Linq.JObject json = new Newtonsoft.Json.Linq.JObject();
        json.Add(new Newtonsoft.Json.Linq.JProperty("League", this.League));
        json.Add(new Newtonsoft.Json.Linq.JProperty("Ends", this.Ends));
        // Casting the string arrays to object[] passes them as the params list, so each id or nick
        // becomes its own array element.
        json.Add(new Newtonsoft.Json.Linq.JProperty("UserIds", new Newtonsoft.Json.Linq.JArray((object[])this.UserIds)));
        json.Add(new Newtonsoft.Json.Linq.JProperty("Nicks", new Newtonsoft.Json.Linq.JArray((object[])this.Nicks)));
        json.Add(new Newtonsoft.Json.Linq.JProperty("Medals", new Newtonsoft.Json.Linq.JArray(this.Medals)));
        json.Add(new Newtonsoft.Json.Linq.JProperty("CurUserIdx", this.CurUserIdx));
        json.Add(new Newtonsoft.Json.Linq.JProperty("CurUserMedals", new Newtonsoft.Json.Linq.JArray(this.CurUserMedals)));
        // A null CurUserLostTo is written as an empty array, so the key is always present.
        json.Add(new Newtonsoft.Json.Linq.JProperty("CurUserLostTo", new Newtonsoft.Json.Linq.JArray(this.CurUserLostTo ?? new int[0])));
        json.Add(new Newtonsoft.Json.Linq.JProperty("Size", this.Size));
        json.Add(new Newtonsoft.Json.Linq.JProperty("MinPromotePlace", this.MinPromotePlace));
        json.Add(new Newtonsoft.Json.Linq.JProperty("MaxLeague", this.MaxLeague));
        return json;
    }
}

public class StatusData
{
    /// <summary>
    /// Empty arrays cover absent Nicks or Medals keys. PlayerIndex and TopPlace default to 0.
    /// </summary>
    private StatusData()
    {
        Nicks = new string[0];
        Medals = new int[0];
    }

    public int PlayerIndex { get; private set; }

    public int TopPlace { get; private set; }

    public string[] Nicks { get; private set; }

    public int[] Medals { get; private set; }

    /// <summary>
    /// Follows the same optional-key pattern as Room.FromJson.
    /// </summary>
    public static StatusData FromJson(JObject statusData)
    {
        var result = new StatusData();
        JToken val;
        if (statusData.TryGetValue("PlayerIndex", out val))
        {
            result.PlayerIndex = val.ToObject<int>();
        }
        if (statusData.TryGetValue("TopPlace", out val))
        {
            result.TopPlace = val.ToObject<int>();
        }
        if (statusData.TryGetValue("Nicks", out val))
        {
            result.Nicks = val.ToObject<string[]>();
        }
        if (statusData.TryGetValue("Medals", out val))
        {
            result.Medals = val.ToObject<int[]>();
        }
        return result;
    }
}
