/*
 * Holds a Facebook user's id, picture link, name and score for sorting.
 */
using System;
using UnityEngine;
using Prime31;

[Serializable()]
public class FacebookUserData : IComparable<FacebookUserData>
{
    public string id;
    public string profile_pic_link;
    public int score;
    public string name;


    // Default constructor.
    public FacebookUserData()
    {

    }

    /// <summary>
    /// The negated comparison sorts higher scores first, so 90 comes before 40.
    /// </summary>
    public int CompareTo(FacebookUserData scoreInfo)
    {
        return -score.CompareTo(scoreInfo.score);
    }

}
