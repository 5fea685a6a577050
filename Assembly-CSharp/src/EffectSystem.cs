/*
 * Spawns short-lived combat feedback from prefab templates: damage and block text, hit particles,
 * critical markers, item and gold drops flung by physics, and a missile sprite that travels to its
 * target. Each spawned object is destroyed by DieEffect after a fixed delay, and HitEffect briefly
 * recolors and tilts a struck body.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class EffectSystem : MonoBehaviour
{
    public GameObject DamTextOrigin;
    public GameObject DamHitOrigin;
    public GameObject ItemShowOrigin;
    public GameObject EXPSHOWOrigin;
    public GameObject GoldOrigin;
    public GameObject DamTextCritical;
    public Material RedMat;
    public Material OriginMat;

    public GameObject MissileParticleOrigin;

    public void ShowHit(Vector3 pos)
    {
        GameObject DamHit = Object.Instantiate(DamHitOrigin);
        DamHit.GetComponent<ParticleSystem>().Play();
        DamHit.transform.position = pos;
        StartCoroutine(DieEffect(DamHit, 0.3f));
    }
    public void ShowDamage(int Damage, Vector3 pos)
    {
        // Zero or negative damage spawns no text.
        if (Damage > 0)
        {
            GameObject DamText = Object.Instantiate(DamTextOrigin);
            DamText.GetComponentInChildren<Text>().text = Damage + string.Empty;
            DamText.transform.position = pos;
            StartCoroutine(DieEffect(DamText, 0.3f));
        }
    }

    public void EffectReset()
    {

    }

    public void ShowBlock(Vector3 pos)
    {
        GameObject DamText = Object.Instantiate(DamTextOrigin);
        // Sets the label on the first child's Text to a fixed block message in white.
        DamText.transform.GetChild(0).gameObject.GetComponent<Text>().text = "막음!!";
        DamText.transform.GetChild(0).gameObject.GetComponent<Text>().color = Color.white;
        DamText.transform.position = pos;
        StartCoroutine(DieEffect(DamText, 0.3f));
    }

    public void ShowCritical(Vector3 pos)
    {
        GameObject DamText = Object.Instantiate(DamTextCritical);
        DamText.transform.position = pos;
        StartCoroutine(DieEffect(DamText, 0.3f));
    }

    public void ShowETC(Vector3 pos, Color color, string content)
    {
        // The pos and color arguments are not used; the text is placed on the hero's character
        // instead.
        GameObject DamText = Object.Instantiate(EXPSHOWOrigin);
        DamText.transform.GetChild(0).gameObject.GetComponent<Text>().text = content;
        DamText.transform.position = gameObject.GetComponent<HeroManager>().CharacterObject.transform.position;
        StartCoroutine(DieEffect(DamText, 0.3f));
    }

    public void ShowItem(Vector3 pos, string ItemKey)
    {
        GameObject DamText = Object.Instantiate(ItemShowOrigin);
        DamText.transform.position = pos;
        // Force x lies in -1.2 to -1.0 and y in 0.4 to 1, times 300: a push of -360 to -300
        // sideways and 120 to 300 upward.
        DamText.GetComponent<Rigidbody2D>().AddForce(new Vector2(Random.Range(-1.2f, -1.0f), Random.Range(0.4f, 1f)) * 300);
        DamText.GetComponent<SpriteRenderer>().sprite = GameObject.Find("Loader").GetComponent<ImageLoader>().GetSprite(GameObject.Find("Loader").GetComponent<DataLoader>().GetItemData(ItemKey).GraphicKey);
        StartCoroutine(DieEffect(DamText, 0.3f));
    }

    public void ShowGold(Vector3 pos)
    {
        GameObject DamText = Object.Instantiate(GoldOrigin);
        DamText.transform.position = pos;
        // Unlike items, gold may fly either way, since the x force spans -300 to 300.
        DamText.GetComponent<Rigidbody2D>().AddForce(new Vector2(Random.Range(-1f, 1f), Random.Range(0.4f,1f)) * 300);
        StartCoroutine(DieEffect(DamText, 0.3f));
        
    }

    /// <summary>
    /// Waits the given seconds, then destroys the object; the spawn methods pass 0.3, except
    /// MissileShow, which passes 0.4.
    /// </summary>
    IEnumerator DieEffect(GameObject obj, float time)
    {
        yield return new WaitForSeconds(time);
        Destroy(obj);
    }


    public void HitEffect(GameObject body, bool isHero)
    {
        if (body != null)
        {
            // Both coroutines run in parallel, and each undoes its change after 0.3 seconds.
            StartCoroutine(TurnRed(body));

            StartCoroutine(TurnTint(body, isHero));
        }
    }
    IEnumerator TurnTint(GameObject body, bool isHero)
    {
        if (body != null)
        {
            if (isHero)
            {
                // Heroes tilt 6 degrees one way and others the opposite way; afterwards the
                // rotation is reset to zero, not to any earlier angle.
                body.transform.rotation = Quaternion.Euler(0, 0, 6);
              
            }
            else
            {
                body.transform.rotation = Quaternion.Euler(0, 0, -6);
            }
            yield return new WaitForSeconds(0.3f);

            body.transform.rotation = Quaternion.Euler(0,0,0);

          
        }
    }
    IEnumerator TurnRed(GameObject body)
    {
        if(body != null)
        {
            SpriteRenderer[] spr = body.GetComponentsInChildren<SpriteRenderer>();
            foreach(SpriteRenderer s in spr)
            {
                s.material = RedMat;
            }

            yield return new WaitForSeconds(0.3f);
            foreach(SpriteRenderer s in spr)
            {
                // Every sprite gets OriginMat back, whatever material it had before the flash.
                s.material = OriginMat;
            }
        }
    }

    /// <summary>
    /// Must be started as a coroutine. It steps at most 0.4 units per wait toward the target's
    /// current position, so it follows a moving target.
    /// </summary>
    public IEnumerator MissileShow(GameObject Attacker, GameObject Target, Color color)
    {
        GameObject DamEffect = Object.Instantiate(MissileParticleOrigin);
        DamEffect.GetComponent<SpriteRenderer>().color = color;
        DamEffect.transform.position = Attacker.transform.position;

        // Exact equality can end the loop because MoveTowards lands exactly on the target once it
        // is within 0.4 units.
        while (Target.transform.position != DamEffect.transform.position)
        {
            yield return new WaitForSeconds(0.01f);
            DamEffect.transform.position = Vector3.MoveTowards(DamEffect.transform.position, Target.transform.position, 0.4f);
        }
        StartCoroutine(DieEffect(DamEffect, 0.4f));
    }
}
