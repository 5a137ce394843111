/*
 * Captures the screen five seconds after start and shrinks it to 85x150. It compresses the raw
 * pixels with SevenZipHelper, round-trips them through Base64 and decompresses them, logging each
 * size. It then rebuilds an 85x150 texture scaled to 170x300 and shows it on the UI Image. The tex
 * field passes that rebuilt texture from the coroutine to TestConversion.
 */
using UnityEngine;
using System.Collections;
using System;
using SevenZip.Compression.LZMA;
using UnityEngine.UI;
using System.IO;

public class TestImage : MonoBehaviour
{
    private string storedImage;
    public Image testImage;
    private Texture2D tex;
    private TextureFormat sourceTextureFormat;

    #region Overriden methods

    void Awake()
    {
        // Keeps this object, and the coroutine it starts, alive across scene loads.
        GameObject.DontDestroyOnLoad(this.gameObject);
    }

    private void Start()
    {
        // Set before the coroutine starts, so capture and rebuild share one raw byte layout.
        sourceTextureFormat = TextureFormat.RGB24;

        TakeScreenshot();
    }

    private void TestConversion()
    {
        // Decodes storedImage only when no texture exists yet; after the coroutine has run, tex is
        // already set and is reused.
        if(tex == null)
        {
            var arr = Convert.FromBase64String(storedImage);
            var decompressedByteArray = SevenZipHelper.Decompress(arr);
            // Size and format must match the encoded bytes: RGB24 at 85x150 is 85*150*3 = 38250
            // bytes.
            tex = new Texture2D(85, 150, sourceTextureFormat, false);
            tex.LoadRawTextureData(decompressedByteArray);
            tex.Apply();
            TextureScale.Bilinear(tex, 170, 300);
        }

        // The rect spans the whole 170x300 texture, with a centred pivot and 100 pixels per unit.
        testImage.sprite = Sprite.Create(tex, new Rect(0, 0, 170, 300), new Vector2(0.5f, 0.5f), 100.0f);
    }

    #endregion

    #region Private methods

    private void TakeScreenshot()
    {
        StartCoroutine(TestScreenshot());
    }

    #endregion

    #region Routines

    private IEnumerator TestScreenshot()
    {
        //wait till screenshot is taken
        yield return new WaitForSeconds(5);
        // ReadPixels reads the current frame, so waiting for end of frame lets rendering finish
        // first.
        yield return null;
        yield return new WaitForEndOfFrame();

        var rawScreenshot = new Texture2D(Screen.width, Screen.height, sourceTextureFormat, false);
        rawScreenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        rawScreenshot.Apply();

        var biggerScreenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        biggerScreenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        biggerScreenshot.Apply();

        // Nearest-neighbour scaling; this copy is only compressed to compare sizes in the log.
        TextureScale.Point(biggerScreenshot, 169, 300);

        // Shrinks in place to the 85x150 size that the rebuild and TestConversion assume.
        TextureScale.Bilinear(rawScreenshot, 85, 150);

        var rawBytes = rawScreenshot.GetRawTextureData();
        var compressedBytes = SevenZipHelper.Compress(rawBytes);
        var otherCompressedBytes = SevenZipHelper.Compress(biggerScreenshot.GetRawTextureData());
        Debug.Log(string.Format("Raw size: {0}", rawBytes.Length));
        Debug.Log(string.Format("Compressed size: {0}", compressedBytes.Length));

        Debug.Log(string.Format("Other size: {0}", biggerScreenshot.GetRawTextureData().Length));
        Debug.Log(string.Format("Other Compressed size: {0}", otherCompressedBytes.Length));

        // Base64 turns the bytes into text; decoding restores them unchanged, so the logged length
        // equals the compressed length.
        var compressedString = System.Convert.ToBase64String(compressedBytes);
        var compressedByteArray = Convert.FromBase64String(compressedString);
        var decompressedByteArray = SevenZipHelper.Decompress(compressedByteArray);

        Debug.Log(string.Format("Compressed size after Base64: {0}", compressedByteArray.Length));
        Debug.Log(string.Format("Decompressed size: {0}", decompressedByteArray.Length));

        tex = new Texture2D(85, 150, sourceTextureFormat, false);
        tex.LoadRawTextureData(decompressedByteArray);
        tex.Apply();
        TextureScale.Bilinear(tex, 170, 300);

        //UI conversion
        TestConversion();
    }

    #endregion
}
