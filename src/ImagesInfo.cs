/*
 * Keeps images in a dictionary keyed by Key, next to public lists of images, popular keys and
 * alternatives.
 */
using UnityEngine;

using System.Collections.Generic;
using System;
using System.Linq;

[Serializable]
public class ImagesInfo
{
    private Dictionary<string, ImageInfo> m_images;

    public List<ImageInfo> images = new List<ImageInfo>();
    // Keys from the catalogue's optional top-level "popular" and "alternatives" lists.
    public List<string> popular = new List<string>();
    public List<string> alternatives = new List<string>();

    public ImagesInfo()
    {
        m_images = new Dictionary<string, ImageInfo>();
    }

    public Dictionary<string, ImageInfo> Images => m_images;

    public void Add(ImageInfo imageInfo)
    {
        // A duplicate Key throws ArgumentException.
        m_images.Add(imageInfo.Key, imageInfo);
    }

    public void Sort()
    {
        // Rebuilds the dictionary with the newest ModifyTime first.
        m_images = m_images.OrderByDescending(pair => pair.Value.ModifyTime).ToDictionary(pair => pair.Key, pair => pair.Value);
    }

    public ImageInfo GetImageInfoByID(string id)
    {
        // Scans every entry in turn and returns null when no Key matches id.
        return m_images.FirstOrDefault(entry => entry.Value.Key == id).Value;
    }
}
