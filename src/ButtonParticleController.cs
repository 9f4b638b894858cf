/*
 * Plays a particle effect when a linked button is clicked. If that button also changes scene, it
 * keeps the effect alive across the load. Start caches the particle system and the button's
 * ButtonSceneChange, and finds the topmost ancestor. ButtonPress then marks that root to survive
 * loading and strips every other particle system under it. Update destroys the root once the kept
 * particle has stopped playing.
 */
using System;
using UnityEngine;

public class ButtonParticleController : MonoBehaviour
{
    public GameObject buttonObject;
    private ParticleSystem particle;
    private ButtonSceneChange buttonSceneChange;
    private GameObject parent;
    private bool sceneChangeInProgress;

    private void Start()
    {
        this.particle = base.gameObject.GetComponent<ParticleSystem>();
        if (this.particle == null)
        {
            Debug.LogError("Button Particle Controller added to gameobject that doesn't have a Particle System - " + base.gameObject.name);
        }
        if (this.buttonObject != null)
        {
            UIEventListener.Get(this.buttonObject).onClick += this.ButtonPress;
            this.buttonSceneChange = this.buttonObject.GetComponent<ButtonSceneChange>();
            if (this.buttonSceneChange != null)
            {
                // Walks up to the topmost ancestor, since DontDestroyOnLoad applies to root
                // objects; the press keeps it through the load.
                this.parent = this.particle.gameObject;
                while (this.GetParent(this.parent) != null)
                {
                    this.parent = this.GetParent(this.parent);
                }
            }
        }
        else
        {
            Debug.LogError("Button Object not set for Button Particle Controller - " + base.gameObject.name);
        }
    }

    /// <summary>
    /// This runs through the onClick subscription made in Start, so Start must have run first.
    /// Removing the sibling particle systems leaves only this effect in the root that carries over
    /// into the next scene.
    /// </summary>
    public void ButtonPress(GameObject go)
    {
        if (this.particle != null)
        {
            this.particle.Play();
            if (this.buttonSceneChange != null)
            {
                this.sceneChangeInProgress = true;
                UnityEngine.Object.DontDestroyOnLoad(this.parent);
                ParticleSystem[] componentsInChildren = this.parent.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < componentsInChildren.Length; i++)
                {
                    ParticleSystem particleSystem = componentsInChildren[i];
                    if (particleSystem != this.particle)
                    {
                        particleSystem.Clear(true);
                        UnityEngine.Object.Destroy(particleSystem.gameObject);
                    }
                }
            }
        }
    }

    /// <summary>
    /// sceneChangeInProgress is set only in ButtonPress after a null check on particle, so the
    /// isPlaying read here has a particle to read.
    /// </summary>
    private void Update()
    {
        if (this.sceneChangeInProgress && !this.particle.isPlaying)
        {
            UnityEngine.Object.Destroy(this.parent);
        }
    }

    /// <summary>
    /// Returns null at a root object. The loop in Start stops on that null.
    /// </summary>
    private GameObject GetParent(GameObject go)
    {
        if (go.transform.parent != null)
        {
            return go.transform.parent.gameObject;
        }
        return null;
    }
}
