using UnityEngine;

namespace Assets.Scripts.Game
{
    /// <summary>
    /// 残影：while on the player, leaves fading copies of its art behind it.
    /// </summary>
    public class CharacterSmearCreator : MonoBehaviour
    {
        /// <summary>
        /// Seconds of the player's own time between copies.
        /// </summary>
        private const float Interval = 0.05f;
        private const float FadeTime = 0.3f;

        private Player _player;
        private float _timeSinceLastSmear;

        public static void BeginSmears(Player player)
        {
            if (!player.GetComponent<CharacterSmearCreator>())
            {
                player.gameObject.AddComponent<CharacterSmearCreator>();
            }
        }

        private void Awake()
        {
            _player = GetComponent<Player>();
        }

        private void Update()
        {
            // The player runs on its own time scale (10 in Leiyingjifeng), so the copies follow it.
            _timeSinceLastSmear += Time.deltaTime * _player.TimeScale;
            if (_timeSinceLastSmear < Interval)
            {
                return;
            }
            _timeSinceLastSmear = 0f;

            var smear = new GameObject("Smear");
            smear.transform.parent = GameManager.Instance.GameContainer;
            smear.transform.localPosition = _player.transform.localPosition;
            smear.AddComponent<SpriteRenderer>().color = _player.ArtContentSpriteRenderer.color;
            GameVisual.SetAllRenderersSortingLayer(smear);
            TweenAlpha2D.Begin(smear, FadeTime, 0);
            // The fade runs in real time; in game time the player's scale shortens it.
            Destroy(smear, FadeTime / _player.TimeScale);
        }
    }
}
