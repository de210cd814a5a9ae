/*
 * Links one UI slider to either the music or the sound effect volume stored in GM, as chosen by
 * changeType. Awake finds the gameController object. Start copies the stored volume into the
 * slider and its audio source, and later slider changes write both GM and the audio source. A
 * Touch slider changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MSDKHelper {
    public class SliderSetting : MonoBehaviour {
        [SerializeField] Slider slider;
        [SerializeField] private SliderTypeEnum changeType;
        gameController GC;
        private void Awake() {
            // GameObject.Find returns null when no active object has this name, and the
            // GetComponent call then throws.
            var obj = GameObject.Find("gameController");
            GC = obj.GetComponent<gameController>();
        }
        void Start() {
            switch (changeType) {
                case SliderTypeEnum.Music:
                    slider.value = GM.bgmVolume;
                    GC.audioSourceBGM.volume = GM.bgmVolume;
                    break;

                case SliderTypeEnum.Sound:
                    slider.value = GM.seVolume;
                    GC.audioSource.volume = GM.seVolume;

                    GC.PlaySE(SEType.Enter);

                    break;
                case SliderTypeEnum.Touch:
                    break;
            }
            // Removing the old listeners keeps this handler as the only one. Setting the value
            // above before the listener is added means Start does not write the stored volume back
            // through the handler.
            slider.onValueChanged.RemoveAllListeners();
            slider.onValueChanged.AddListener(OnSliderChangeHandler);
        }

        void OnSliderChangeHandler(float arg0) {
            switch (changeType) {
                case SliderTypeEnum.Music:
                    GM.bgmVolume = arg0;
                    GC.audioSourceBGM.volume = GM.bgmVolume;
                    break;
                case SliderTypeEnum.Sound:
                    GM.seVolume = arg0;
                    GC.audioSource.volume = GM.seVolume;
                    break;
                case SliderTypeEnum.Touch:
                    break;
            }
        }
    }
}
