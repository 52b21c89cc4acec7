using UnityEngine;
using System;

/// <summary>
/// This wrapper must be named NativeImagePicker to work for interfacing with iOS
/// </summary>
public class NativeImagePicker : MonoBehaviour {

    private const string GAME_OBJECT_NAME = "PhotoPicker";
    private const string METHOD_NAME = "PickedPhoto";

    [Serializable]
    public class PhotoPickerPickedData
    {
        public int width;
        public int height;
        public int size;
    }

    private static GameObject nativeImageFromAlbumLoader = null;
    public interface ImagePickingHandler
    {
        void GetBufferForImage(ref byte[] buffer, int requiredBufferSize);
        void OnImageLoaded(int width, int height);
        void OnImageLoadCancelled();
    }
    private static ImagePickingHandler currentHandler;

    private static bool _CollectImageData(byte[] outBuffer)
    {
        bool returnValue = false;
#       if UNITY_ANDROID && !UNITY_EDITOR

        IntPtr jArray = AndroidJNIHelper.ConvertToJNIArray(outBuffer);
        jvalue[] args = new jvalue[1];
        args[0].l = jArray;
        using (AndroidJavaClass cls = new AndroidJavaClass("com.draletra.blocks.nativebridge.ImagePicker"))
        {
            IntPtr cls_NativeBridge = cls.GetRawClass();
            IntPtr mid = AndroidJNIHelper.GetMethodID(cls_NativeBridge, "CollectImageData", "([B)Z", true);
            returnValue = AndroidJNI.CallStaticBooleanMethod(cls_NativeBridge, mid, args);
            // get the new byte[]
            byte[] array = AndroidJNI.FromByteArray(jArray);
            // copy the returned data into the buffer
            Buffer.BlockCopy(array, 0, outBuffer, 0, array.Length);
        }
#       endif
        return returnValue;
    }

    private static bool _LoadImageFromAlbum(string callbackGameObjectName, string callbackMethodName)
    {
        bool returnValue = false;
#       if UNITY_ANDROID && !UNITY_EDITOR

        AndroidJavaClass cls_NativeBridge = new AndroidJavaClass("com.draletra.blocks.nativebridge.ImagePicker");
        AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject obj_Activity = cls_UnityPlayer != null ? cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity") : null;
        if ( cls_NativeBridge != null && obj_Activity != null)
        {
            returnValue = cls_NativeBridge.CallStatic<bool>("LoadImageFromAlbum", obj_Activity, callbackGameObjectName, callbackMethodName);
        }
#       endif
        return returnValue;
    }

    public void PickedPhoto(String imageInfoJSON)
    {
        bool successfulPhotoHandlingStarted = false;

        if (currentHandler != null)
        {
            PhotoPickerPickedData imageData = JsonUtility.FromJson<PhotoPickerPickedData>(imageInfoJSON);

            if (imageData != null)
            {
                int rawSize = imageData.size;
                if (rawSize > 0)
                {
                    byte[] dummyBuffer = null;
                    currentHandler.GetBufferForImage(ref dummyBuffer, rawSize);
                    if (dummyBuffer != null && dummyBuffer.Length >= rawSize)
                    {
                        if (_CollectImageData(dummyBuffer))
                        {
                            currentHandler.OnImageLoaded(imageData.width, imageData.height);
                            successfulPhotoHandlingStarted = true;
                        }
                    }
                }
            }
            if (!successfulPhotoHandlingStarted)
            {
                currentHandler.OnImageLoadCancelled();
            }
        }            
    }

    public static bool SelectImage(ImagePickingHandler onImageLoadedCallback)
    {
        bool loaderInvoked = false;

        // Prepare the GO
        if (nativeImageFromAlbumLoader == null)
        {
            nativeImageFromAlbumLoader = new GameObject(GAME_OBJECT_NAME, typeof(NativeImagePicker));
        }

        currentHandler = onImageLoadedCallback;
        loaderInvoked = _LoadImageFromAlbum(GAME_OBJECT_NAME, METHOD_NAME);

        return loaderInvoked;
    }
}
