/*
 * Displays a word as a row of UI letter tiles and animates their reveal. Init builds one
 * background and one hidden letter Image per character, then matches each letter's size to its
 * background once the frame ends. ShowLetter reveals one tile with a sprite from the Alphabet
 * asset, a bounce-in scale and particles, and for star words it also sends a coin to the top bar.
 * ShowWord reveals the tiles that are still hidden in turn, and for star words it locks the coin
 * count and raises a completion event.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using MidaVel.Plugin.Backend;
namespace MidaVel.WordGame.Views
{
    public class WordView : MonoBehaviour
    {

        private const float PARTICLE_Z_POS = 1f;
        private const float START_PITCH = 1f;
        private const float PITCH_INCREASE = 0.1f;
        private const float PARTICLE_LIFETIME = 2f;

        /// <summary>
        /// Pitch for the next coin sound. ShowWord resets it and each landed coin raises it by 0.1,
        /// so a 4-letter star word plays at 1.0, 1.1, 1.2 and 1.3.
        /// </summary>
        private float pitch;

        public string word;
        public GameObject[] LetterBackgrounds;
        public Image[] letters;
        private Alphabet alphabet;
        private GameObject coinPrefab;
        private GameObject particlePrefab;
        private bool isStarWord;

        public void Init(string word, GameObject letterPrefab, GameObject letterBGPrefab, GameObject particlePrefab, bool centered)
        {
            // Short form with no coin prefab, visible backgrounds and no star word.
            Init(word, letterPrefab, letterBGPrefab, particlePrefab, null, centered, false, false);
        }

        public void Init(string word, GameObject letterPrefab, GameObject letterBGPrefab, GameObject particlePrefab, GameObject coinPrefab, bool centered, bool invisible, bool isStarWord)
        {
            this.word = word;
            var l = word.Length;
            alphabet = Resources.Load<Alphabet>("Alphabet");
            LetterBackgrounds = new GameObject[l];
            letters = new Image[l];
            this.coinPrefab = coinPrefab;
            this.particlePrefab = particlePrefab;
            this.isStarWord = isStarWord;

            for (int i = 0; i < l; i++)
            {
                GameObject background = Instantiate(letterBGPrefab, transform);
                GameObject letter = Instantiate(letterPrefab, background.transform, false);
                var wordBackgroundImage = background.GetComponent<Image>();
                letter.SetActive(false);
                LetterBackgrounds[i] = background;

                // The letter was deactivated just above, and GetComponentsInChildren skips
                // inactive objects by default. Element 0 is the background's own Image and element
                // 1 is the next Image beneath it, which serves as the star marker.
                Image starLetter = background.GetComponentsInChildren<Image>()[1];
                starLetter.enabled = false;

                letters[i] = letter.GetComponent<Image>();

                if (invisible)
                {
                    // Alpha 0 hides the tile background, while the letter still appears once
                    // shown.
                    wordBackgroundImage.color = new Color(1, 1, 1, 0);
                }

                if(isStarWord)
                {
                     starLetter.enabled = true;
                }
            }

            if (centered)
            {
               HorizontalLayoutGroup g = GetComponent<HorizontalLayoutGroup>();
               g.childAlignment = TextAnchor.UpperCenter;
            } 

            StartCoroutine(WaitToSetSize());
        }

        IEnumerator WaitToSetSize()
        {
            // Waits until the end of the frame, after layout has sized the backgrounds, then gives
            // each letter its background's size.
            yield return new WaitForEndOfFrame();
            for (int i = 0; i < letters.Length; i++)
            {
                letters[i].rectTransform.sizeDelta = LetterBackgrounds[i].GetComponent<RectTransform>().sizeDelta;
            }
        }

        public void ShowLetter(int position, System.Action callback = null)
        {
           
            letters[position].gameObject.SetActive(true);
            letters[position].sprite = alphabet.GetLetterImage(word[position]);
            // The particles and the coin wait 0.1 s, while the scale animation starts at once. The
            // callback fires when the scale animation ends.
            StartCoroutine(SpawnParticles(position));
            StartCoroutine(ScaleOnShow(letters[position].gameObject, callback));
            if (isStarWord)
            {
                StartCoroutine(SpawnCoin(position));
            }
        }

        public void ShowWord(System.Action callback = null)
        {
            StartCoroutine(ShowWordsCo(callback));
            SoundManager.Instance.PlaySound("SolvedLetter");
            if(isStarWord)
            {
                //reset the pitch to compensate for timing a bit
                pitch = START_PITCH;
                // The lock is released by the dispatch in a flying coin's arrival callback.
                Notifications.Instance.Dispatch("Lock Coin Count", true);
                Notifications.Instance.DispatchGameEvent(new MidaVel.Melririx.WordGame.Logic.StarWordCompletedEvent { wordLength = word.Length });
            }
        }


        System.Collections.IEnumerator ShowWordsCo(System.Action callback = null)
        {
            // Every letter but the last is shown only if it is still hidden, 0.1 s apart. The last
            // is always shown and carries the callback, so it fires after the final tile's bounce.
            for (int i = 0; i < letters.Length - 1; i++)
            {
                
                if (!letters[i].gameObject.activeInHierarchy)
                {
                    ShowLetter(i);
                    yield return new WaitForSeconds(PITCH_INCREASE);
                }
            }
            //call back at the end
            ShowLetter(letters.Length - 1, callback);
           
        }

        System.Collections.IEnumerator ScaleOnShow(GameObject obj, System.Action callback = null)
        {
            float t = 0;
            while (t < 1)
            {
                // t grows by frame time, so the bounce lasts about one second. LerpUnclamped lets
                // curve values above 1 enlarge the tile past full size.
                obj.transform.localScale = Vector3.LerpUnclamped(Vector3.zero, Vector3.one, SingletonAsset<Curves>.Instance.smallBounce.Evaluate(t));
                t += Time.deltaTime;
                yield return null;
            }
            if(callback != null)
            {
                callback();
            }
        }

        System.Collections.IEnumerator SpawnParticles(int position)
        {
            yield return new WaitForSeconds(PITCH_INCREASE);
            GameObject particleInstance = Instantiate(particlePrefab, this.transform);
            // Placed one unit along -Z from the letter's position.
            particleInstance.transform.position = this.letters[position].transform.position - Vector3.forward * PARTICLE_Z_POS;
            // Star words get double-size particles, scaled by 200 instead of 100.
            particleInstance.transform.localScale *= isStarWord ? 200 : 100;
            Destroy(particleInstance, PARTICLE_LIFETIME);
        }

        System.Collections.IEnumerator SpawnCoin(int position)
        {
            yield return new WaitForSeconds(PITCH_INCREASE);
            GameObject coinInstance = Instantiate(coinPrefab, this.transform);
            coinInstance.transform.position = this.letters[position].transform.position;
            var animatable = coinInstance.AddComponent<Animatable>();

            // The top-bar coin's screen position is converted to world space and given the coin's
            // own z, so the coin moves only within its plane.
            var animateTo = Camera.main.ScreenToWorldPoint(IngameTopbar.Instance.coin.position);
            animateTo.z = coinInstance.transform.position.z;
            var animation = new AnimateTo(animateTo, animatable, "Animations/UI/IngameCoinReward", null, null, false) { callback = () => {
                Destroy(coinInstance);
                SoundManager.Instance.PlaySound("CoinShort", pitch: pitch);
                pitch  += PITCH_INCREASE;

                Notifications.Instance.Dispatch("Lock Coin Count", false);
                }
            };
            animation.Play(this);
        }
    }

  
}
