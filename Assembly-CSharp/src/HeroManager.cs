using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives the hero in battle and PVP. Start builds Unit first, then adds gear stats, so gear
/// bonuses always stack on top of base stats rather than being overwritten.
/// </summary>
public class HeroManager : MonoBehaviour {
    public bool isOutOfControl = false;
    public bool isInvincible = false;
    public bool isCounter = false;
    public GameObject CharacterObject;
    public BattleUnit Unit; 
    public ActionState State = ActionState.Idle;
    public List<Buff> BuffList = new List<Buff>();

    int AtkMotionNum = 0;

    // Use this for initialization
    void Start() {
        // HeroSetting must run before EquipSetting, because it replaces Unit with a new BattleUnit
        // and would discard any item stats applied earlier.
        HeroSetting();
        EquipSetting();
        AnimSetting();
    }

    /// <summary>
    /// Re-applies animation speeds every physics step so buffs or stat changes to AttackSpeed and
    /// DefenceDleay show up in the Animator without an explicit refresh.
    /// </summary>
    private void FixedUpdate() {
        AnimSetting();
    }

    /// <summary>
    /// 장비를 초기 설정합니다.
    /// </summary>
    void EquipSetting() {
        //무기 장비
        GameObject temp_WeaponObject = CharacterObject.transform.Find("arm").transform.Find("Sword").gameObject;
        //방패 오브젝트
        GameObject sheild = CharacterObject.transform.Find("Shield").gameObject;
        //무기와 방패의 이미지 키 값
        var w_temp = gameObject.GetComponent<UserManager>().P_info.Weapon.GraphicKey;
        var s_temp = gameObject.GetComponent<UserManager>().P_info.Shield.GraphicKey;

        temp_WeaponObject.GetComponent<SpriteRenderer>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(w_temp);
        temp_WeaponObject.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(w_temp);

        sheild.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(s_temp);
        sheild.GetComponent<SpriteRenderer>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(s_temp);

        //무기 및 방패 능력치 적용
        gameObject.GetComponent<UserManager>().P_info.Weapon.ItemStatApply(this.Unit);
        gameObject.GetComponent<UserManager>().P_info.Shield.ItemStatApply(this.Unit);
        //장비의 그래픽 키 값으로 그래픽 결정
        CharacterObject.transform.Find("Head").gameObject.GetComponent<SpriteRenderer>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(gameObject.GetComponent<UserManager>().P_info.Head.GraphicKey);
        CharacterObject.transform.Find("Body").gameObject.GetComponent<SpriteRenderer>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(gameObject.GetComponent<UserManager>().P_info.Armor.GraphicKey);
        CharacterObject.transform.Find("Leg").gameObject.GetComponent<SpriteRenderer>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(gameObject.GetComponent<UserManager>().P_info.Shoes.GraphicKey);
        CharacterObject.transform.Find("B_Leg").gameObject.GetComponent<SpriteRenderer>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(gameObject.GetComponent<UserManager>().P_info.Shoes.GraphicKey);
        CharacterObject.transform.Find("arm").gameObject.GetComponent<SpriteRenderer>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(gameObject.GetComponent<UserManager>().P_info.Hand.GraphicKey);

        //장비의 능력치를 Unit에 적용시킵니다.
        gameObject.GetComponent<UserManager>().P_info.Head.ItemStatApply(this.Unit);
        gameObject.GetComponent<UserManager>().P_info.Hand.ItemStatApply(this.Unit);
        gameObject.GetComponent<UserManager>().P_info.Armor.ItemStatApply(this.Unit);
        gameObject.GetComponent<UserManager>().P_info.Shoes.ItemStatApply(this.Unit);

        // Gear can raise MaxHp after HeroSetting filled NowHp, so HP is refilled here to start the
        // fight at full health.
        Unit.NowHp = Unit.MaxHp;
    }

    /// <summary>
    /// 영웅 정보를 초기 설정합니다.
    /// </summary>
    void HeroSetting() {
        CharacterStat temp_Stat = gameObject.GetComponent<UserManager>().P_info.Stat;

        Unit = new BattleUnit() {
            Name = gameObject.GetComponent<UserManager>().P_info.Name,
            MaxHp = temp_Stat.GetMaxHp(),
            NowHp = temp_Stat.GetMaxHp(),
            NowCp = 0,
            MaxCp = 100,
            AttackDamage = temp_Stat.GetAtkDam(),
            DefenceRate = temp_Stat.GetDefenceRate(),
            ArmorRate = temp_Stat.GetArmorate(),
            CriticalRate = temp_Stat.GetCriRate(),
            CriticalDamage = temp_Stat.GetCriDam(),
            AttackSpeed = temp_Stat.GetAtkSpeed(),
            DefenceDleay = temp_Stat.GetDefSpeed(),
        };
		// With a PVPSystem on this object the unit is rebuilt with three times base HP; for
		// example a base MaxHp of 200 becomes 600. Gear bonuses are still added afterwards.
		if(gameObject.GetComponent<PVPSystem> () != null)
			Unit = new BattleUnit() {
				Name = gameObject.GetComponent<UserManager>().P_info.Name,
				MaxHp = temp_Stat.GetMaxHp()*3,
				NowHp = temp_Stat.GetMaxHp()*3,
				NowCp = 0,
				MaxCp = 100,
				AttackDamage = temp_Stat.GetAtkDam(),
				DefenceRate = temp_Stat.GetDefenceRate(),
				ArmorRate = temp_Stat.GetArmorate(),
				CriticalRate = temp_Stat.GetCriRate(),
				CriticalDamage = temp_Stat.GetCriDam(),
				AttackSpeed = temp_Stat.GetAtkSpeed(),
				DefenceDleay = temp_Stat.GetDefSpeed(),
			};
    }

    /// <summary>
    /// 전투 능력치 및 장비가 변경되었을 때 애니메이션 속도를 갱신하기 위한 함수입니다.
    /// </summary>
    void AnimSetting() {
        // Skipped while the character is inactive, so speeds set while hidden only take effect
        // once it is shown again.
        if(CharacterObject.activeInHierarchy) {
            Animator Anim = CharacterObject.GetComponent<Animator>();
            Anim.SetFloat("AtkSpeed", Unit.AttackSpeed);
            Anim.SetFloat("DefSpeed", Unit.DefenceDleay);
        }
    }

    /// <summary>
    /// 공격 버튼을 눌렀을 때 해당 코루틴을 실행합니다.
    /// </summary>
    public void OnClickAttack() {
        //올바른 동작이 수행중이지 않을 때에만 실행
        if(State == ActionState.Idle && isOutOfControl == false)
            StartCoroutine(AttackCoroutine());
    }

    /// <summary>
    /// 방어 버튼을 눌렀을 때 해당 코루틴을 실행합니다.
    /// </summary>
    public void OnClickDefence() {
        //올바른 동작이 수행중이지 않을 때에만 실행
        if(State == ActionState.Idle && isOutOfControl == false)
            StartCoroutine(DefenceCoroutine());
    }

    /// <summary>
    /// 버튼 입력을 받아 일어나는 공격 행동을 제어하는 코루틴입니다.
    /// </summary>
    /// <returns></returns>
    IEnumerator AttackCoroutine() {
        //공격을 막을 수 있는 상태를 변경한 뒤
        State = ActionState.Attack;
        // Damage is copied so a critical multiplier never changes the stored AttackDamage.
        int DamageTemp = Unit.AttackDamage;

        //0~1 사이의 float형 난수를 받아 치명타율 이하의 난수가 나왔다면 치명타를 발생시키고 데미지를 전환합니다.
        float CriticalRandomFloat = Random.Range(0.000f, 1f);
        bool isCritical = false;
        // The roll spans 0 to 1, so a CriticalRate of 1 always hits. Example: 50 damage times
        // CriticalDamage 1.5 rounds to 75.
        if(CriticalRandomFloat <= Unit.CriticalRate) {
            DamageTemp = Mathf.RoundToInt(DamageTemp * Unit.CriticalDamage);
            isCritical = true;
            GameObject.Find("Main Camera").gameObject.GetComponent<CameraShaker>().shakeAmount = 0.2f;
            GameObject.Find("Main Camera").gameObject.GetComponent<CameraShaker>().shakeDuration = 0.35f;
            this.gameObject.GetComponent<AudioSystem>().Play(2);
        } else {
            this.gameObject.GetComponent<AudioSystem>().Play(0);
            GameObject.Find("Main Camera").gameObject.GetComponent<CameraShaker>().shakeAmount = 0.1f;
            GameObject.Find("Main Camera").gameObject.GetComponent<CameraShaker>().shakeDuration = 0.35f;
        }
        Debug.Log("데미지는 " + DamageTemp);

        //공격횟수를 3회로 만들고 모션을 다양하게 보여주기 위해 이런 방식으로 애니메이션 재생
        if(AtkMotionNum == 0) {
            CharacterObject.GetComponent<Animator>().Play("Atk1");
            // Damage lands halfway through the clip. The clip length is divided by the Animator
            // speed; for example a 1 s clip at AtkSpeed 2 waits 0.25 s before the hit and 0.25 s
            // after it.
            yield return new WaitForSeconds((GetHeroAnimationClip("Atk1").length / CharacterObject.GetComponent<Animator>().GetFloat("AtkSpeed")) * 0.5f);

            // In normal battle a hit is dealt only while a monster exists. Without a BattleSystem
            // the PVPSystem opponent is hit instead.
            if(this.gameObject.GetComponent<BattleSystem>() != null) {
                if(this.gameObject.GetComponent<BattleSystem>().MonsterObject != null) {
                    this.gameObject.GetComponent<BattleSystem>().monsterAI.SufferMeeleDamage(DamageTemp, isCritical);
                }
            } else {
                this.gameObject.GetComponent<PVPSystem>().monsterAI.SufferMeeleDamage(DamageTemp, isCritical);
            }
            yield return new WaitForSeconds((GetHeroAnimationClip("Atk1").length / CharacterObject.GetComponent<Animator>().GetFloat("AtkSpeed")) * 0.5f);
            AtkMotionNum += 1;
        } else if(AtkMotionNum == 1) {
            CharacterObject.GetComponent<Animator>().Play("Atk2");
            yield return new WaitForSeconds((GetHeroAnimationClip("Atk2").length / CharacterObject.GetComponent<Animator>().GetFloat("AtkSpeed")) * 0.5f);

            if(this.gameObject.GetComponent<BattleSystem>() != null) {
                if(this.gameObject.GetComponent<BattleSystem>().MonsterObject != null) {
                    this.gameObject.GetComponent<BattleSystem>().monsterAI.SufferMeeleDamage(DamageTemp, isCritical);
                }
            } else {
                this.gameObject.GetComponent<PVPSystem>().monsterAI.SufferMeeleDamage(DamageTemp, isCritical);
            }
            yield return new WaitForSeconds((GetHeroAnimationClip("Atk2").length / CharacterObject.GetComponent<Animator>().GetFloat("AtkSpeed")) * 0.5f);
            AtkMotionNum += 1;
        } else {
            CharacterObject.GetComponent<Animator>().Play("Atk3");
            yield return new WaitForSeconds((GetHeroAnimationClip("Atk3").length / CharacterObject.GetComponent<Animator>().GetFloat("AtkSpeed")) * 0.5f);

            if(this.gameObject.GetComponent<BattleSystem>() != null) {
                if(this.gameObject.GetComponent<BattleSystem>().MonsterObject != null) {
                    this.gameObject.GetComponent<BattleSystem>().monsterAI.SufferMeeleDamage(DamageTemp, isCritical);
                }
            } else {
                this.gameObject.GetComponent<PVPSystem>().monsterAI.SufferMeeleDamage(DamageTemp, isCritical);
            }
            yield return new WaitForSeconds((GetHeroAnimationClip("Atk3").length / CharacterObject.GetComponent<Animator>().GetFloat("AtkSpeed")) * 0.5f);
            AtkMotionNum = 0;
        }

        //행동 가능 상태로 다시 초기화
        State = ActionState.Idle;
        CharacterObject.GetComponent<Animator>().Play("Idle");
    }

    /// <summary>
    /// 버튼 입력을 받아 일어나는 방어 행동을 제어하는 코루틴입니다.
    /// </summary>
    /// <returns></returns>
    IEnumerator DefenceCoroutine() {
        //방어를 막을 수 있는 상태를 변경한 뒤
        State = ActionState.Defence;
        CharacterObject.GetComponent<Animator>().Play("Def2");
        // The wait uses the raw clip length and ignores DefSpeed, so the guard window lasts the
        // full clip no matter how fast the animation plays.
        yield return new WaitForSeconds((GetHeroAnimationClip("Def2").length));

        //행동 가능 상태로 다시 초기화
        State = ActionState.Idle;
        CharacterObject.GetComponent<Animator>().Play("Idle");
    }

    /// <summary>
    /// 이름으로 애니메이션 클립을 가져옵니다.
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    AnimationClip GetHeroAnimationClip(string name) {
        AnimationClip[] clips = CharacterObject.GetComponent<Animator>().runtimeAnimatorController.animationClips;

        // Returns null when no clip has this name, and callers then read .length on it without a
        // check.
        foreach(AnimationClip clip in clips)
            if(clip.name == name)
                return clip;

        return null;
    }

    /// <summary>
    /// 근접 공격 피해를 받도록 합니다.
    /// </summary>
    /// <param name="Damage">입을 피해량</param>
    /// <param name="isCritical">치명타 여부</param>
	public void SufferMeeleDamage(int Damage, bool isCritical) {
        // A dead hero takes no more hits, so the battle is lost only once.
        if(State == ActionState.Die)
            return;
        int DamageTemp = Damage;

        //데미지 감소 수치를 적용시킨 데미지를 줍니다.(방어력에 의한 데미지 감소)
        DamageTemp = Mathf.RoundToInt(DamageTemp * (1f - Unit.ArmorRate));

        if(isCritical) {
            gameObject.GetComponent<EffectSystem>().ShowCritical(CharacterObject.transform.position);
        }

        //현재 방어 상태일 때
        if(State == ActionState.Defence) {
            gameObject.GetComponent<AudioSystem>().Play(4);

            // Blocking applies a second reduction on top of armor. Example: 70 at DefenceRate 0.5
            // becomes 35.
            DamageTemp = Mathf.RoundToInt(DamageTemp * (1f - Unit.DefenceRate));
            gameObject.GetComponent<EffectSystem>().ShowBlock(CharacterObject.transform.position);

            //치명상을 입었을 경우
            if(Unit.NowHp <= DamageTemp)
                Die();

            if(DamageTemp > 0)
                Unit.NowHp -= DamageTemp;

            // Each blocked hit adds 5 CP while below MaxCp. The value can pass MaxCp; for example
            // 98 becomes 103.
            if(Unit.NowCp < Unit.MaxCp) {
                Unit.NowCp += 5;
            }
        } else {
            gameObject.GetComponent<AudioSystem>().Play(3);

            //치명상을 입었을 경우
            if(Unit.NowHp <= DamageTemp) {
                Die();
            }

            if(DamageTemp > 0)
                Unit.NowHp -= DamageTemp;

            //타격 효과 부여
            gameObject.GetComponent<EffectSystem>().ShowDamage(DamageTemp, CharacterObject.transform.position);
			gameObject.GetComponent<EffectSystem>().HitEffect(CharacterObject, true);
        }
    }

    /// <summary>
    /// Data is saved before the battle ends so the result is stored before the scene moves on.
    /// </summary>
    void Die() {
        // The hero's own coroutines stop, so none puts the dead hero back to Idle.
        StopAllCoroutines();
        State = ActionState.Die;
        gameObject.GetComponent<UserManager>().Save_Data();
        if(gameObject.GetComponent<BattleSystem>() != null) {
            gameObject.GetComponent<BattleSystem>().EndBattle(false);
        } else {
            GameObject.Find("System").gameObject.GetComponent<PVPSystem>().End(false);
			// Clears the stored PVP opponent so the next match does not reuse it.
			GameObject.Find("ParseInitializeBehaviour").GetComponent<ParseInitializer>().EnemyData = null;
        }
    }

    /// <summary>
    /// 원거리(마법) 부분은 방어 무시
    /// </summary>
    /// <param name="Damage"></param>
	public void SufferMagicDamage(int Damage) {
        // A dead hero takes no more hits, so the battle is lost only once.
        if(State == ActionState.Die)
            return;

        int DamageTemp = Damage;

        // Magic ignores armor and blocking, but a fatal hit still ends the battle.
        if(Unit.NowHp <= DamageTemp)
            Die();
        Unit.NowHp -= DamageTemp;
        gameObject.GetComponent<EffectSystem>().ShowDamage(DamageTemp, CharacterObject.transform.position);

		gameObject.GetComponent<EffectSystem>().HitEffect(CharacterObject, false);
    }

	public void OnClickPotionUse(){
		Item temp_Potion = gameObject.GetComponent<UserManager>().P_info.Potion;

		// Only a potion with at least one charge is used. When the last charge is spent, the
		// potion is removed from the inventory and the slot gets an empty Item.
		if (temp_Potion.Amount >= 1) {
			PotionUse(temp_Potion.UseEffect);
			temp_Potion.Amount -= 1;

			if (temp_Potion.Amount <= 0) {
				gameObject.GetComponent<UserManager> ().P_info.Inventory.Remove (gameObject.GetComponent<UserManager> ().P_info.Potion);
				gameObject.GetComponent<UserManager> ().P_info.Potion = new Item ();
			}
		}
	}

	void PotionUse(string UseKey){
		// Unknown keys heal nothing but still go through the MaxHp clamp below.
		switch (UseKey) {
		case "hp_Small":
			Unit.NowHp += 20;
			break;
		case "hp_Middle":
			Unit.NowHp += 100;
			break;
		case "hp_Big":
			Unit.NowHp += 300;
			break;
		}

		// Healing is capped at MaxHp. Example: 90 of 100 HP plus a 20-point potion ends at 100.
		if (Unit.NowHp > Unit.MaxHp) {
			Unit.NowHp = Unit.MaxHp;
		}
	}
}
