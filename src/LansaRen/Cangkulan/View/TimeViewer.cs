/*
 * Draws a countdown as a radial fill whose color shifts from normal to warning to danger as the
 * remaining share of time drops.
 */
namespace LansaRen.Cangkulan.View
{
    using UnityEngine;
    using UnityEngine.UI;

    public class TimeViewer : MonoBehaviour
    {
        public Image Timer;
        public Color NormalColor;
        public Color WarningColor;
        public Color DangerColor;
        private float _warningThresholdNormalized;
        private float _dangerThresholdNormalized;
        private float _rangeNormalToWarning;
        private float _rangeWarningToDanger;

        private void Awake()
        {
            _warningThresholdNormalized = 0.5f;//the seconds is half of the total game time
            _dangerThresholdNormalized = 0.25f;//the seconds is a quarter of the total game time
            // The two ranges are the widths of the color bands, 0.5 and 0.25. They map a position
            // inside a band onto 0..1 for the blend.
            _rangeNormalToWarning = 1.0f - _warningThresholdNormalized;
            _rangeWarningToDanger = _warningThresholdNormalized - _dangerThresholdNormalized;
        }

        public void DisableTimer()
        {
            this.Timer.enabled = false;
        }

        public void UpdateView(float current, float totalDuration)
        {
            this.Timer.enabled = true;

            // For current 30 of 40, normalized is 0.75: the fill is three quarters and the lerp is
            // (0.75 - 0.5) / 0.5 = 0.5, halfway between warning and normal. For 15 of 40,
            // normalized is 0.375, giving a halfway blend of danger and warning.
            float normalized = current / totalDuration;
            Timer.fillAmount = normalized;

            float lerp;
            if (normalized <= 1.0f && normalized > _warningThresholdNormalized)
            {
                lerp = (normalized - _warningThresholdNormalized) / _rangeNormalToWarning;
                Timer.color = Color.Lerp(WarningColor, NormalColor, lerp);
            }
            else if (normalized <= _warningThresholdNormalized && normalized > _dangerThresholdNormalized)
            {
                lerp = (normalized - _dangerThresholdNormalized) / _rangeWarningToDanger;
                Timer.color = Color.Lerp(DangerColor, WarningColor, lerp);
            }
            else
            {
                Timer.color = DangerColor;
            }

        }
    }
}
