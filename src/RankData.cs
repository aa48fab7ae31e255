/*
 * Holds one leaderboard row, with rank, member, score, date, nickname and picture, parsed from a
 * JSON object in which every key is optional.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Rank data.
/// </summary>
public class RankData
{

    /// <summary>排名</summary>
    public int m_iRank;

    /// <summary>Member id</summary>
    public int m_iMemberId;

    /// <summary>分數</summary>
    public int m_iScore;

    /// <summary>日期</summary>
    public string m_strDate;

    /// <summary>Nickname</summary>
    public string m_strNickName;

    /// <summary>會員照片</summary>
    public string m_strMemberPic;

    public RankData()
    {
        m_iRank = 0;
        m_iMemberId = 0;
        m_iScore = 0;
        m_strDate = string.Empty;
        m_strNickName = string.Empty;
        m_strMemberPic = string.Empty;
    }

    public void SetData(IDictionary jsonData)
    {
        if (jsonData != null)
        {
            if (jsonData["rank"] != null)
            {
                // TryParse writes straight into the field, so an unparsable value sets it to 0
                // instead of keeping the earlier number; a null value leaves it alone.
                int.TryParse(jsonData["rank"].ToString(), out m_iRank);
            }
            if (jsonData["member_id"] != null)
            {
                int.TryParse(jsonData["member_id"].ToString(), out m_iMemberId);
            }

            if (jsonData["score"] != null)
            {
                int.TryParse(jsonData["score"].ToString(), out m_iScore);
            }

            if (jsonData["date"] != null)
            {
                // String keys are copied only when non-null; otherwise the empty default or the
                // earlier value stays.
                m_strDate = jsonData["date"].ToString();
            }

            if (jsonData["nick_name"] != null)
            {
                m_strNickName = jsonData["nick_name"].ToString();
            }

            if (jsonData["member_pic"] != null)
            {
                m_strMemberPic = jsonData["member_pic"].ToString();
            }
        }
    }
}
