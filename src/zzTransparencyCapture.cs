/*
 * Captures the main camera's view with a transparent background by rendering it twice, once over
 * black and once over white, and recovering each pixel's alpha from the difference. The camera's
 * clear flags and background colour are saved before the renders and restored afterwards.
 * captureScreenshot wraps this for the whole screen and can write the result as a PNG file.
 */
using System.IO;
using UnityEngine;

public class zzTransparencyCapture {
    // フレームのキャプチャ 戻り値はキャプチャ結果
    public static Texture2D capture(Rect pRect) {
        var lCamera = Camera.main;
        var lCameraClearFlags = lCamera.clearFlags;
        var lCameraBackgroundColor = lCamera.backgroundColor;

        lCamera.clearFlags = CameraClearFlags.SolidColor;
        lCamera.backgroundColor = Color.black;
        lCamera.Render();
        // ReadPixels reads from the current render target, so each capture must follow its own
        // Render call.
        Texture2D lTransparentTexture = captureView(pRect);

        lCamera.backgroundColor = Color.white;
        lCamera.Render();
        Texture2D lSolidTextureAll = captureView(pRect);

        // アルファチャンネルを逆算
        for (int y = 0; y < lSolidTextureAll.width; y++) {
            for (int x = 0; x < lSolidTextureAll.height; x++) {
                Color lTransparentTexturePixel = lTransparentTexture.GetPixel(y, x);
                Color lSolidTextureAllPixel = lSolidTextureAll.GetPixel(y, x);
                // Pixels that read as fully clear on the black render keep the white render's
                // value.
                if (lTransparentTexturePixel != Color.clear) {
                    lSolidTextureAll.SetPixel(y, x, getColor(lTransparentTexturePixel, lSolidTextureAllPixel));
                }
            }
        }

        // テクスチャを変更させたら、Applyを呼ばないと変更が反映されない
        lSolidTextureAll.Apply();

        var lResult = lSolidTextureAll;
        // The white render becomes the returned texture and the caller owns it; only the black
        // render is destroyed here.
        Object.DestroyImmediate(lTransparentTexture);

        lCamera.backgroundColor = lCameraBackgroundColor;
        lCamera.clearFlags = lCameraClearFlags;

        return lResult;
    }

    public static Texture2D captureScreenshot() {
        return capture(new Rect(0, 0, Screen.width, Screen.height));
    }

    public static void captureScreenshot(string pFileName) {
        Texture2D lImage = zzTransparencyCapture.captureScreenshot();
        try {
            using (FileStream fileStream = new FileStream(pFileName, FileMode.Create)) {
                (new BinaryWriter(fileStream)).Write(lImage.EncodeToPNG());
            }
        } finally {
            // Runs even if encoding or writing throws, so the texture is always released.
            Object.DestroyImmediate(lImage);
        }
    }

    //=====================================
    // -- internal use --

    // 黒の背景の時の色と白の背景の時の色から、1ピクセルの色を出力
    private static Color getColor(Color pColorWhenBlack, Color pColorWhenWhite) {
        var lAlpha = getAlpha(pColorWhenBlack.r, pColorWhenWhite.r);
        if (lAlpha == 0f) return Color.clear;
        return new Color(pColorWhenBlack.r / lAlpha, pColorWhenBlack.g / lAlpha, pColorWhenBlack.b / lAlpha, lAlpha);
    }

    // カメラの背景色が0の時の色が19/256、カメラの背景色が1のときの色が237/256の時、0の色が0、1の色が256/256になる数を求める
    //周辺も少し暗くなるが、気にしないことにする
    private static float getAlpha(float pColorWhenZero, float pColorWhenOne) {
        // Only the red channel is used. For example, red 0.2 over black and 0.7 over white gives
        // alpha 1 + 0.2 - 0.7 = 0.5, and getColor then divides 0.2 by 0.5 to get red 0.4.
        return 1f + pColorWhenZero - pColorWhenOne;
    }

    /// <summary>
    /// 画面上の指定された範囲をキャプチャ.
    /// Camera.main.clearFlags = CameraClearFlags.SolidColorにしないとだめっぽい.
    /// </summary>
    private static Texture2D captureView(Rect pRect) {
        //スクリーンショットを撮って
        Texture2D screenShotTexture = new Texture2D((int)pRect.width, (int)pRect.height, TextureFormat.ARGB32, false);
        screenShotTexture.ReadPixels(pRect, 0, 0, false);
        return screenShotTexture;
    }
}
