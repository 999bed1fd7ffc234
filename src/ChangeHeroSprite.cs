/*
 * Swaps the hero sprite for a randomly chosen different one of three named sprites. It also plays
 * or stops one particle system, turned to point up or down.
 */
using UnityEngine;

public class ChangeHeroSprite : MonoBehaviour
{

    public UISprite hero;
    public ParticleSystem particle;

    public ChangeHeroSprite()
    {
    }

    public void Change()
    {
        var r = Random.value;

        // Each branch picks one of the two names other than the current one, with even odds from
        // Random.value.
        if (hero.spriteName == "hsk_p_0")
        {
            hero.spriteName = r > 0.5 ? "hsk_p_1" : "hsk_p_2";
        }
        else if (hero.spriteName == "hsk_p_1")
        {
            hero.spriteName = r > 0.5 ? "hsk_p_0" : "hsk_p_2";
        }
        else
        {
            hero.spriteName = r > 0.5 ? "hsk_p_0" : "hsk_p_1";
        }
    }

    public void StartParticleUp()
    {
        particle.transform.eulerAngles = new Vector3(0, 0, 0);
        particle.Play();
    }

    public void StartParticleDown()
    {
        // A 180-degree turn about Z flips the emission direction set by StartParticleUp before the
        // same Play call.
        particle.transform.eulerAngles = new Vector3(0, 0, 180);
        particle.Play();
    }

    public void StopParticle()
    {
        particle.Stop();
    }
}
