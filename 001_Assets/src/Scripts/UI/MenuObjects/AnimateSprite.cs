/*
 * Cycles an Image through Sprites, advancing one sprite per 0.04 seconds of unscaled time,
 * independent of Time.timeScale; the first step shows index 1 and wraps to 0 after the last.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace GoldDigger
{
public class AnimateSprite : MonoBehaviour
{
    public Image Animation;
    public List<Sprite> Sprites;
    int CurrentSprite = 0;
    float AnimTime = 0.04f;
    float _animTime = 0.04f;

  private void Awake()
  {
    if (Animation == null)
      Animation = GetComponent<Image>();
  }

  // Update is called once per frame
  void Update()
  {
    if (_animTime < 0)
    {
      _animTime = AnimTime;
      CurrentSprite++;
      CurrentSprite %= Sprites.Count;
      Animation.sprite = Sprites[CurrentSprite];
    }
    _animTime -= Time.unscaledDeltaTime;
  }
}
}
