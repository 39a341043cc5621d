/*
 * Reshuffles the board's letters with an animation. Shuffle hands the letter objects, circle
 * center and radius to the single Shuffler, and its coroutine reorders the list in place. It then
 * fades, shrinks and tilts each letter out in turn, moves each one to its new spot on the circle,
 * and fades, grows and turns it back in. The per-letter Dissolve, Show, Scale and Rotate
 * coroutines run alongside that coroutine, and a letter's idle rotation is off from when it starts
 * leaving until its return turn ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MidaVel.WordGame.Views;

public class Shuffler : Singleton<Shuffler>
{
    List<GameObject> letters;
    Vector3 center;
    float radius;

    /// <summary>
    /// The list is kept by reference, so the caller's own list ends up in the new order. The
    /// coroutine reads these fields for its whole run, so a second call before it ends replaces the
    /// values it is still using.
    /// </summary>
    public static void Shuffle(List<GameObject> lettersInGame, Vector3 center, float radius)
    {
        Instance.letters = lettersInGame;
        Instance.center = center;
        Instance.radius = radius;
        Instance.StartCoroutine(Instance.ShuffleCo());
    }

    IEnumerator ShuffleCo()
    {
        var n = letters.Count;
        // Fisher–Yates shuffle: r is drawn from i to n−1. With three letters, the first slot may
        // take any of the three, the second one of the last two, and the last slot keeps what is
        // left.
        for (int i = 0; i < n; i++)
        {
            int r = i + random.Next(n - i);
            GameObject t = letters[r];
            letters[r] = letters[i];
            letters[i] = t;
        }

        LetterCircle LetterCircle = new LetterCircle();
        // Position i goes to the letter now at index i, so the shuffle alone decides which letter
        // lands where.
        Vector3[] wordPositions = LetterCircle.GetLetterPositions(letters.Count, radius, center, true);

        List<SpriteRenderer> renderers = new List<SpriteRenderer>();
        List<MaterialPropertyBlock> blocks = new List<MaterialPropertyBlock>();


        // renderers is filled in the same order as letters, so index i means the same letter in
        // both later loops.
        for (int i = 0; i < letters.Count; i++)
        {
            renderers.Add(letters[i].GetComponentInChildren<SpriteRenderer>());
        }

        for (int i = 0; i < letters.Count; i++)
        {
            StartCoroutine(DissolveLetter(renderers[i]));
            letters[i].GetComponent<LetterView>().CanIdleRotate(false);
            StartCoroutine(ScaleLetter(renderers[i].transform, Vector3.one, Vector3.one * 0.5f, SingletonAsset<Curves>.Instance.undershoot));
            StartCoroutine(RotateLetter(renderers[i].transform, false, SingletonAsset<Curves>.Instance.smooth));
            // Letters start leaving 0.1 s apart, so with five letters the last begins 0.4 s after
            // the first.
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(0.2f);

        for (int i = 0; i < letters.Count; i++)
        {
            // ReCenterStartPosition is called after the move, so it sees the letter's new
            // position.
            letters[i].transform.position = wordPositions[i];
            letters[i].GetComponent<LetterView>().ReCenterStartPosition();
            StartCoroutine(ShowLetter(renderers[i]));
            
            StartCoroutine(ScaleLetter(renderers[i].transform, Vector3.zero, Vector3.one, SingletonAsset<Curves>.Instance.staticScaleBounce));
            StartCoroutine(RotateLetter(renderers[i].transform, true, SingletonAsset<Curves>.Instance.smooth));
            yield return new WaitForSeconds(0.1f);
        }
    }


    IEnumerator DissolveLetter(SpriteRenderer renderer)
    {
        float t = 0;
        while(t < 1)
        {
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            block.SetTexture("_MainTex",renderer.sprite.texture);
            block.SetFloat("_FadeValue", SingletonAsset<Curves>.Instance.smooth.Evaluate(t));
            renderer.SetPropertyBlock(block);
            // The speed varies by up to 10% each frame, so fades end at slightly different times,
            // within about 0.91 to 1.11 s.
            t += (Time.deltaTime)*UnityEngine.Random.Range(0.9f,1.1f);
            yield return null;
        }
        // The loop exits before evaluating at exactly 1, so the final fade value is set outright;
        // ShowLetter mirrors this with t falling to 0.
        MaterialPropertyBlock OutroBlock = new MaterialPropertyBlock();
        OutroBlock.SetTexture("_MainTex", renderer.sprite.texture);
        OutroBlock.SetFloat("_FadeValue", 1);
        renderer.SetPropertyBlock(OutroBlock);
    }

    IEnumerator ShowLetter(SpriteRenderer renderer)
    {
        float t = 1;
        while (t > 0)
        {
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            block.SetTexture("_MainTex", renderer.sprite.texture);
            block.SetFloat("_FadeValue", SingletonAsset<Curves>.Instance.smooth.Evaluate(t));
            renderer.SetPropertyBlock(block);
            t -= (Time.deltaTime)*UnityEngine.Random.Range(0.9f, 1.1f);
            yield return null;
        }
        MaterialPropertyBlock OutroBlock = new MaterialPropertyBlock();
        OutroBlock.SetTexture("_MainTex", renderer.sprite.texture);
        OutroBlock.SetFloat("_FadeValue", 0);
        renderer.SetPropertyBlock(OutroBlock);
    }

    IEnumerator ScaleLetter(Transform letter, Vector3 startScale, Vector3 endScale, AnimationCurve curve)
    {
        float t = 0;
        while (t < 1)
        {
            // LerpUnclamped lets curves that leave 0–1, such as undershoot and bounce, push the
            // scale past its start and end values.
            letter.localScale = Vector3.LerpUnclamped(startScale, endScale, curve.Evaluate(t));
            t += Time.deltaTime;
            yield return null;
        }
    }

    IEnumerator RotateLetter(Transform letter, bool up, AnimationCurve curve)
    {
        Quaternion startRot = letter.rotation;
        Quaternion endRot = startRot;
        if (!up)
        {
            endRot.eulerAngles = new Vector3(UnityEngine.Random.Range(-90f,90f), UnityEngine.Random.Range(-90f,90f),UnityEngine.Random.Range(-10f,10f));
        }
        else
        {
            startRot.eulerAngles = new Vector3(UnityEngine.Random.Range(-180f, 180f), UnityEngine.Random.Range(-180f, 180f), UnityEngine.Random.Range(-20f, 20f));
            endRot = transform.rotation;
        }

        float t = 0;
        while (t < 1)
        {
            letter.rotation = Quaternion.LerpUnclamped(startRot, endRot, curve.Evaluate(t));
            t += Time.deltaTime;
            yield return null;
        }

        if(up)
        {
            // The renderer sits on a child of the letter, so the LetterView is looked up among its
            // parents; idle rotation resumes only after the return turn.
            letter.gameObject.GetComponentInParent<LetterView>().CanIdleRotate(true);
        }
    }

    /// <summary>
    /// One generator is shared by all shuffles and used only for the reorder; the animation
    /// randomness comes from UnityEngine.Random.
    /// </summary>
    static System.Random random = new System.Random();
}
