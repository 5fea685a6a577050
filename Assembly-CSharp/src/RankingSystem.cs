/*
 * Holds ranking lists and the player's own record from the server and writes them into UI Text
 * rows. The Set methods must run before a Show method, because every Show reads the stored list
 * and MyData. The PVP and level views share the same name and score Text lists, so only the view
 * shown last stays on screen.
 */
using System.Collections.Generic;
using UnityEngine;
using Parse;
using UnityEngine.UI;
public class RankingSystem : MonoBehaviour
{


    public List<ParseObject> PVPranking;
    public List<ParseObject> Lvranking;

    public List<Text> NameListPVP;
    public List<Text> ScoreListPVP;
    public List<Text> LvListPVP_PvpOnly;

    public int MyLVrank;
    public int MyPVPrank;
    public Text MyRanking;
    public Text MyScore;
    public Text MyName;
    public Text MyLv_PVPonly;

    public GameObject jungBoGajeogi;

    ParseObject MyData;

    public void SetPVPRankUI(List<ParseObject> RankingList, int Myranking, ParseObject MyData_)
    {
        PVPranking = RankingList;
        // Turns a zero-based list position into a one-based rank: index 0 shows as 1.
        MyPVPrank = Myranking + 1;
        Myranking++;

        MyData = MyData_;
    }


    public void SetPVPRankUI_PVPonly(List<ParseObject> RankingList, int Myranking, ParseObject MyData_)
    {
        PVPranking = RankingList;
        MyPVPrank = Myranking + 1;
        Myranking++;

        MyData = MyData_;

    }

    /// <summary>
    /// Fills rows by list position. NameListPVP, ScoreListPVP and LvListPVP_PvpOnly each need at
    /// least as many entries as PVPranking, or indexing throws.
    /// </summary>
    public void ShowPvpOnlyRanking()
    {
        MyRanking.text = MyPVPrank + "위 ";
        MyName.text = gameObject.GetComponent<UserManager>().P_info.Name;
        MyScore.text = MyData.Get<int>("PVPScore") + "점";

        int num1 = 0;
        foreach(ParseObject i in PVPranking)
        {
            NameListPVP[num1].text = i.Get<string>("Name");
            ++num1;
        }
        num1 = 0;
        foreach(ParseObject i in PVPranking)
        {
            ScoreListPVP[num1].text = i.Get<int>("PVPScore").ToString() + "점";
            ++num1;
        }
        num1 = 0;
        foreach(ParseObject i in PVPranking)
        {
            LvListPVP_PvpOnly[num1].text = "Lv." + i.Get<int>("Lv");
            ++num1;
        }

        MyLv_PVPonly.text = "Lv." + MyData.Get<int>("Lv");
    }

    /// <summary>
    /// Same as ShowPvpOnlyRanking but without the level column, so LvListPVP_PvpOnly is not needed
    /// here.
    /// </summary>
    public void ShowPVPrank()
    {
        MyRanking.text = MyPVPrank + "위 ";
        MyName.text = gameObject.GetComponent<UserManager>().P_info.Name;
        MyScore.text = MyData.Get<int>("PVPScore") + "점";

        int num1 = 0;
        foreach (ParseObject i in PVPranking)
        {
            NameListPVP[num1].text = i.Get<string>("Name");
            ++num1;
        }
       num1 = 0; 
        foreach (ParseObject i in PVPranking)
        {
            ScoreListPVP[num1].text = i.Get<int>("PVPScore").ToString() + "점";
            ++num1;
        }
    }

    /// <summary>
    /// Reuses the PVP rows: the score column shows each entry's level instead of points.
    /// </summary>
    public void ShowLvRank()
    {
        MyRanking.text = MyLVrank + "위 ";
        MyName.text = gameObject.GetComponent<UserManager>().P_info.Name;
        MyScore.text = "Lv." + MyData.Get<int>("Lv");

        int num1 = 0;
        foreach (ParseObject i in Lvranking)
        {
            NameListPVP[num1].text = i.Get<string>("Name");
            ++num1;
        }

        num1 = 0;
        foreach (ParseObject i in Lvranking)
        {
            ScoreListPVP[num1].text = "Lv." + i.Get<int>("Lv");
            ++num1;
        }
    }
    public void SetLvRankUI(List<ParseObject> RankingList, int Myranking, ParseObject MyData_)
    {
        Lvranking = RankingList;
        MyLVrank = Myranking + 1;
        Myranking++;

        // MyData is shared with the PVP setters, so whichever Set method ran last decides the
        // record shown as the player's own.
        MyData = MyData_;
        

    }
}
