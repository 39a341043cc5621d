/*
 * Animates one letter on the board. After Setup it floats and sways around its spawn position
 * indefinitely. It moves in and out of a soup state by scaling and by changing the _FadeValue
 * shader property, and each frame a new property block carries both that value and the sprite
 * texture. HalfDissolve and PopupFromSoup each set isInSoup, and a running animation quits when
 * the flag takes the other value, so the most recent call wins.
 */
using MidaVel.Plugin.Backend;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MidaVel.WordGame.Gamelogic;

namespace MidaVel.WordGame.Views
{
	public class LetterView : MonoBehaviour
	{
        public char letter;

        public SpriteRenderer spriteRenderer;

        /// <summary>
        /// Set by whichever soup animation started last; the other one checks it every frame and
        /// stops.
        /// </summary>
        public bool isInSoup;

        /// <summary>
        /// The anchor the idle motion moves around; Setup and ReCenterStartPosition take it from
        /// the current position.
        /// </summary>
        private Vector3 startPos;
        private Quaternion startrot;
        private float lastRotation;

        /// <summary>
        /// When false, Idle stops writing the rotation and the letter keeps its current angle.
        /// </summary>
        public bool canIdleRotate = true;

        /// <summary>
        /// Must run after the letter is placed, since the position captured here is the center of
        /// the idle motion; each call starts another Idle coroutine.
        /// </summary>
        public void Setup()
        {
            startPos = transform.position;
            startrot = transform.rotation;

            StartCoroutine(Idle());
        }

        private void OnDrawGizmos()
        {
        }

        public void HalfDissolve()
        {
            StartCoroutine(HalfDissolveCo());
        }

        public IEnumerator HalfDissolveCo()
        {
            isInSoup = true;

            float t = 0;

            // Lasts about one second, because t advances by frame time alone; the fade goes from 0
            // to 0.2 along bounce, and the scale goes from 1 to 0.9 along smallBounce.
            while (t < 1.0f)
            {
                // Quits if PopupFromSoup has cleared the flag in the meantime, so the two
                // animations don't fight.
                if(!isInSoup)
                {
                    yield break;
                }

                MaterialPropertyBlock block = new MaterialPropertyBlock();
                block.SetTexture("_MainTex", spriteRenderer.sprite.texture);
                block.SetFloat("_FadeValue", Mathf.LerpUnclamped(0.0f, 0.2f, Curves.Instance.bounce.Evaluate(t)));
                spriteRenderer.SetPropertyBlock(block);

                transform.localScale = Vector3.LerpUnclamped(Vector3.one, 0.9f * Vector3.one, Curves.Instance.smallBounce.Evaluate(t));

                t += Time.deltaTime;

                yield return null;
            }

            // The end state is written exactly after the loop: fade 0.2 and scale 0.9.
            MaterialPropertyBlock finalBlock = new MaterialPropertyBlock();
            finalBlock.SetTexture("_MainTex", spriteRenderer.sprite.texture);
            finalBlock.SetFloat("_FadeValue", 0.2f);

            transform.localScale = 0.9f * Vector3.one;

            spriteRenderer.SetPropertyBlock(finalBlock);
        }

        public void PopupFromSoup()
        {
            StartCoroutine(PopupCo());
        }

        private IEnumerator PopupCo()
        {
            isInSoup = false;
            float t = 0;

            while (t < 1.0f)
            {
                if(isInSoup)
                {
                    yield break;
                }

                MaterialPropertyBlock block = new MaterialPropertyBlock();
                block.SetTexture("_MainTex", spriteRenderer.sprite.texture);
                // The reverse of the dissolve: the fade returns from 0.2 to 0 along the
                // logarithmic curve, and the scale from 0.9 to 1 along bounce.
                block.SetFloat("_FadeValue", Mathf.LerpUnclamped(0.2f, 0, Curves.Instance.logarithmic.Evaluate(t)));
                spriteRenderer.SetPropertyBlock(block);

                transform.localScale = Vector3.LerpUnclamped(0.9f * Vector3.one, Vector3.one, Curves.Instance.bounce.Evaluate(t));

                t += Time.deltaTime;

                yield return null;
            }

            MaterialPropertyBlock finalBlock = new MaterialPropertyBlock();
            finalBlock.SetTexture("_MainTex", spriteRenderer.sprite.texture);
            finalBlock.SetFloat("_FadeValue", 0);

            transform.localScale = Vector3.one;

            spriteRenderer.SetPropertyBlock(finalBlock);
        }

        private IEnumerator Idle()
        {
            // pos.z is never assigned, so the letter's z is set to 0 every frame.
            Vector3 pos = new Vector3();
            Quaternion rot = new Quaternion();

            // Random phase offsets keep the letters from moving in step. Each one drifts within
            // 0.1 units of startPos on x and y, with a period of 2π / 0.3, about 21 s, and sways
            // up to ±10 degrees at rotSpeed.
            float offsetX = UnityEngine.Random.Range(-10.0f, 10.0f);
            float offsetY = UnityEngine.Random.Range(-10.0f, 10.0f);
            float offsetRot = UnityEngine.Random.Range(-10.0f, 10.0f);
            float rotSpeed = UnityEngine.Random.Range(0.2f, 0.5f);

            // Position is rewritten from startPos every frame, so moving the letter elsewhere
            // lasts only after ReCenterStartPosition.
            while (true)
            {
                pos.y = startPos.y + Mathf.Cos((Time.time + offsetY) * 0.3f) * 0.1f;
                pos.x = startPos.x + Mathf.Sin((Time.time + offsetX) * 0.3f) * 0.1f;
                transform.position = pos;

                if (canIdleRotate)
                {
                    rot.eulerAngles = new Vector3(0, 0, Mathf.Sin((Time.time + offsetRot) * rotSpeed) * 10);
                    transform.rotation = rot;
                }

                yield return null;
            }
        }

        public void CanIdleRotate(bool canRotate)
        {
            canIdleRotate = canRotate;

            if (!canRotate)
            {
                // Records the z angle in effect when rotation is switched off.
                lastRotation = transform.rotation.eulerAngles.z;
            }
        }

        /// <summary>
        /// Makes the current position the new idle anchor, for example after the letters are
        /// shuffled.
        /// </summary>
        public void ReCenterStartPosition()
        {
            startPos = transform.position;
            startrot = transform.rotation;
        }
    }
}
