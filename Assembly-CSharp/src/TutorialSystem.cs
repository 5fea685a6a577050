/*
 * Drives the first-time tutorial as a numbered dialogue script, where each dialogue tap or timed
 * callback runs the step that DaehwaNum holds and then advances it. Step 3 starts a looping
 * monster attack and shows the defence button. A well-timed defence at step 4 stops that loop and
 * advances after a delay, and step 6 does the same for an attack. The last step marks the profile
 * as tutorialed, saves it and loads the lobby scene, using the UserManager on this object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TutorialSystem : MonoBehaviour
{
    public GameObject DaehwaUI;
    public Text DeahwaText;
    /// <summary>
    /// Index of the next dialogue step. OnClickDUI switches on it and increments it, and the
    /// defence and attack handlers act only when it is 4 or 6.
    /// </summary>
    public int DaehwaNum;
    public GameObject Monster;
    public GameObject Hero;
    public GameObject Touch_Atk;
    public GameObject Touch_Def;
    public bool IsDefenceTiming;
    public bool IsAttackTiming;

    /// <summary>
    /// Kept so the defence handler can stop the attack loop; set back to null once the loop is
    /// stopped.
    /// </summary>
    private Coroutine monsterAttackRoutine;
    
    void Start()
    {
        StartCoroutine(WaitAndStartDialogue());
    }

    /// <summary>
    /// Shows the opening line after 1.5 s. That line is not a switch case, so the first tap shows
    /// case 0.
    /// </summary>
    private IEnumerator WaitAndStartDialogue()
    {
        yield return new WaitForSeconds(1.5f);
        Daehwa("니가 새로온 숲지기 구나? ");
    }


    private void Daehwa(string content)
    {
        DaehwaUI.SetActive(true);
        DeahwaText.text = content;
    }

    /// <summary>
    /// Most cases show the next line and increment DaehwaNum. Cases 3 and 5 hide the dialogue
    /// instead, so the next advance comes only from a gameplay tap that calls back here through
    /// DUILater.
    /// </summary>
    public void OnClickDUI()
    {
        switch (DaehwaNum)
        {
            case 0:
                Daehwa("내가 널 고용한 기사단장이야. ");
                DaehwaNum++;
                break;
            case 1:
                Daehwa("일단 실력좀 볼까?  ");
             
                DaehwaNum++;
                break;

            case 2:
                Daehwa("몬스터가 널 공격할 때 화면 왼쪽을 눌러봐.\n 그럼 방어할 수 있을꺼야. ");
                DaehwaNum++;
                break;
            case 3:
                DaehwaUI.SetActive(false);
                DaehwaNum++;
                // With the dialogue hidden, the monster keeps attacking, and only a defence tap
                // inside the window moves the script on to case 4.
                monsterAttackRoutine = StartCoroutine(KeepAttackByMonster());
                Touch_Def.SetActive(true);


                break;
            case 4:
                Daehwa("좋아 , 눈치챘을지도 모르지만 , 오른쪽을 누르면 공격도 할 수 있어. ");
                DaehwaNum++;
                // Attack taps start playing the animation from here on, but an attack only
                // advances the script once DaehwaNum reaches 6, after the next dialogue tap.
                IsAttackTiming = true;
                Hero.GetComponent<Animator>().Play("Idle");
                Touch_Def.SetActive(false);
                break;

            case 5:
                DaehwaUI.SetActive(false);
                DaehwaNum++;
                Touch_Atk.SetActive(true);
                break;
            case 6:
                Daehwa("기본은 할줄 아는 구나? \n 오늘은 이것으로 테스트를 끝내고, ");
                DaehwaNum++;
                Touch_Atk.SetActive(false);
                break;
            case 7:
                Daehwa("언젠가 또 부를테니, 숲을 잘 지키도록 해. ");
                DaehwaNum++;
                break;
            case 8:
                
                // The flag is set and saved before LoadScene, since the scene change ends this
                // object.
                gameObject.GetComponent<UserManager>().P_info.tutorialed  = true;
                gameObject.GetComponent<UserManager>().Save_Data();

                SceneManager.LoadScene("LobbyLhamed");
                break;
                
        }
    }

    /// <summary>
    /// Loops until stopped, with the monster's AtkSpeed at 0.3. Each cycle waits 2 s, plays Atk1,
    /// and 1 s later plays Atk2 and opens a 0.8 s window with IsDefenceTiming true, so one cycle
    /// takes 3.8 s.
    /// </summary>
    private IEnumerator KeepAttackByMonster()
    {

        Monster.GetComponent<Animator>().SetFloat("AtkSpeed", 0.3f);
        while (true)
        {
           
            yield return new WaitForSeconds(2f);

            Monster.GetComponent<Animator>().Play("Atk1");
            yield return new WaitForSeconds(1f);
            
            IsDefenceTiming = true;
            Monster.GetComponent<Animator>().Play("Atk2");
            yield return new WaitForSeconds(0.8f);
            IsDefenceTiming = false;
        }
    }

    /// <summary>
    /// A tap counts only inside the window. At step 4 it stops the loop and calls OnClickDUI 1.5 s
    /// later, which runs case 4.
    /// </summary>
    public void OnClickDefence()
    {
        if (IsDefenceTiming)
        {
            Hero.GetComponent<Animator>().Play("Def2");

            if (DaehwaNum == 4)
            {
                StartCoroutine(DUILater(1.5f));
                if (monsterAttackRoutine != null)
                {
                    StopCoroutine(monsterAttackRoutine);
                    monsterAttackRoutine = null;
                }
                // Needed because stopping the coroutine mid-window skips the loop's own reset to
                // false.
                IsDefenceTiming = false;
            }
        }
     
        
    }

    /// <summary>
    /// Before step 6, an attack tap only plays the animation. At step 6 a single tap schedules case
    /// 6 after 1.5 s.
    /// </summary>
    public void OnClikcAttack()
    {
        if (IsAttackTiming)
        {
            Hero.GetComponent<Animator>().SetFloat("AtkSpeed", 1f);
            Hero.GetComponent<Animator>().Play("Atk1");
            if (DaehwaNum == 6)
            {
                StartCoroutine(DUILater(1.5f));
                // Further taps start no second advance.
                IsAttackTiming = false;
            }
        }
    }

    /// <summary>
    /// Calls OnClickDUI after the given seconds, running whatever step DaehwaNum holds at that
    /// moment.
    /// </summary>
    private IEnumerator DUILater(float time)
    {
        yield return new WaitForSeconds(time);
        OnClickDUI();
    }
}
