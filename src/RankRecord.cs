/*
 * Rank record built empty or from JSON that finds its user by user_id through UserRecordManager.
 */
using UnityEngine;
using LitJson;
using System;

public class RankRecord : Record
{

	public RankRecord():base(){
	}

	public RankRecord(JsonData data):base(){
		Update (data);
	}

    public UserRecord userRecord {
        get {
            return UserRecordManager.Find(GetInteger("user_id"));
        }
    }

	public override int CompareTo(Record other){
		var key = "order";
		int a = GetInteger (key);
		int b = other.GetInteger (key);

		// Sorting is ascending by the order field, so order 1 comes before order 3.
		return a.CompareTo (b);
	}

	protected override string model
	{
		get{ return "rank"; }
	}
}
