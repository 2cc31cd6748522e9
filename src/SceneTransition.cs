/*
 * Fades a black overlay to opaque and back around caller actions. fade stores two callbacks and
 * calls fadeOut, which builds the overlay once and sizes it to the main camera; Update counts
 * down, runs the first callback, then starts fadeIn, and after that hides the overlay and runs the
 * second.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SceneTransition : MonoBehaviour {
  /// <summary>
  /// Countdown timer, set to each fade's length and reduced in Update until it is no longer
  /// positive.
  /// </summary>
  private float fadeDuration = 0.0f;
  private Action onFadeOutComplete;
  private Action onFadeInComplete;
  private bool fadingOut = false;
  private bool fadingIn = false;
  private GameObject obj;
  private RectTransform rectTransform;
  private Image image;

  // Use this for initialization
  void Start () { }
	
  // Update is called once per frame
  void Update () {
    if (!fadingOut && !fadingIn) {
      return;
    }

    if (fadeDuration > 0) {
      fadeDuration -= Time.deltaTime;
      return;
    }

    if (fadingOut) {
      fadingOut = false;
      // Runs while the screen is fully black, before fading back in.
      onFadeOutComplete();
      fadeIn();
    } else {
      fadingIn = false;
      obj.SetActive(false);
      onFadeInComplete();
    }
  }

  public void fade(Action fadeOutComplete, Action fadeInComplete) {
    this.onFadeOutComplete = fadeOutComplete;
    this.onFadeInComplete = fadeInComplete;
    fadeOut();
  }

  void fadeIn() {
    this.fadingIn = true;
    float endValue = 0.0f;
    this.fadeDuration = 0.5f;
    bool useUnScaledTime = false;
    this.image.color = Color.black;
    this.image.CrossFadeAlpha(endValue, fadeDuration, useUnScaledTime); 
  }

  void fadeOut() {
    fadingOut = true;
    setup();
    float endValue = 1.0f;
    this.fadeDuration = 1.0f;
    bool useUnScaledTime = false;
    this.image.color = Color.black;
    // Reset to transparent so each fade-out starts from zero alpha.
    this.image.canvasRenderer.SetAlpha(0.0f);
    this.image.CrossFadeAlpha(endValue, fadeDuration, useUnScaledTime); 
  }

  void setup() {
    // Built once and reused; later calls only reactivate and resize it.
    if (this.obj == null) {
      this.obj = new GameObject();
      this.obj.name = "overlay";
      this.obj.transform.parent = this.transform;
      this.obj.transform.localPosition = Vector3.zero;
      this.rectTransform = obj.AddComponent<RectTransform>();
      this.image = obj.AddComponent<Image>();
    }

    this.obj.SetActive(true);
    rectTransform.sizeDelta = Camera.main.pixelRect.size;
  }
}
