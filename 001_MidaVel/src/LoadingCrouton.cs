using UnityEngine;

public class LoadingCrouton : MonoBehaviour {

	// Use this for initialization
	void Start () {
        SpriteRenderer sr = GetComponent<SpriteRenderer>();
        MaterialPropertyBlock mpb = new MaterialPropertyBlock();
        mpb.SetTexture("_MainTex", sr.sprite.texture);
        mpb.SetFloat("_FadeValue", 0.1f);
        sr.SetPropertyBlock(mpb);
	}

	// Update is called once per frame
	void Update () {
		
	}
}
