/*
 * While enabled, polls ProfileManager.evo2 every 0.6 seconds and mirrors it into the diamondAmount
 * label. It spawns spent particles when the value falls and gain particles when it rises. Enabling
 * resets the cached value, so the first poll only sets the text.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using ArabicSupport;

public class DiamondAmount : MonoBehaviour 
{
	public Text diamondAmount;
    
    public Transform diamondParticlesHolder;
    public GameObject diamondGainParticles;
    public GameObject diamondSpentParticles;

    /// <summary>
    /// -1 marks that no value has been read yet, so the first poll after enabling shows the number
    /// without particles.
    /// </summary>
    private int oldAmount = -1;

    private WaitForSeconds updateInterval = new WaitForSeconds(0.6f);


    void OnEnable()
    {
        oldAmount = -1;
        StartCoroutine(ShowDiamonds());
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }


    IEnumerator ShowDiamonds()
    {
        while (true)
        {
            if (oldAmount != ProfileManager.evo2)
            {
                if (oldAmount != -1)
                {
                    if (oldAmount > ProfileManager.evo2)
                    {
                        CreateParticles(diamondParticlesHolder, diamondSpentParticles);
                    }
                    else
                    {
                        CreateParticles(diamondParticlesHolder, diamondGainParticles);
                    }
                }

                oldAmount = ProfileManager.evo2;
                diamondAmount.text = oldAmount.ToString();
            }

            yield return updateInterval;
        }
    }

    void CreateParticles(Transform _position, GameObject _particles)
    {
        if (_position != null && _particles != null)
        {
            GameObject individualParticles = Instantiate(_particles);
            // The added component destroys the instance once its particle system stops, so spawned
            // effects do not pile up.
            individualParticles.AddComponent<ParticleSystemAutoDestroy>();
            individualParticles.transform.position = _position.position;
        }
    }
}
