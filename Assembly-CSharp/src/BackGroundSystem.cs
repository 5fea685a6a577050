/*
 * Scrolls the ground and sky textures sideways each frame by advancing their materials' texture
 * offsets, once Initialize has loaded stage-specific materials named by the current stage's
 * GraphicKey.
 */
using UnityEngine;

public class BackGroundSystem : MonoBehaviour {
    public float scrollSpeed;
    public Material thisMaterial;

    public float SkyscrollSpeed;
    public Material SkyMaterial;
    public GameObject Sky;
    public GameObject Ground;

    public void Initialize()
    {
        Sky.GetComponent<Renderer>().material = Resources.Load<Material>("Material/Sky_" + gameObject.GetComponent<BattleSystem>().NowStage.GraphicKey);
        Ground.GetComponent<Renderer>().material = Resources.Load<Material>("Material/Ground_" + gameObject.GetComponent<BattleSystem>().NowStage.GraphicKey);
        SkyMaterial = Sky.GetComponent<Renderer>().material;
        thisMaterial = Ground.GetComponent<Renderer>().material;
    }
	// Update is called once per frame
	void Update () {
        // A negative scrollSpeed freezes both layers, and the sky's own speed is not checked. At
        // scrollSpeed 0.1 the ground offset gains 0.1 per second, whatever the frame rate.
        if (scrollSpeed >= 0)
        {
            Vector2 offset = thisMaterial.mainTextureOffset;

            offset.Set(offset.x + scrollSpeed * Time.deltaTime, 0f);

            thisMaterial.mainTextureOffset = offset;

            Vector2 skyOffset = SkyMaterial.mainTextureOffset;

            skyOffset.Set(skyOffset.x + SkyscrollSpeed * Time.deltaTime, 0f);

            SkyMaterial.mainTextureOffset = skyOffset;
        }
 
    }
}
