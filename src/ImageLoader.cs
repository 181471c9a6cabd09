/*
 * Finds sprites by name prefix inside Resources folders, loading each folder's sprites once and
 * caching the array by path. Every public method picks a folder, builds a prefix from its
 * argument, and returns the first sprite in load order whose name starts with that prefix, or null
 * when none does. Because matching is by prefix, a short numeric id such as 1 also matches names
 * beginning with 10 or 12, so the load order decides which of them is returned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ImageLoader
{
    static string THUMB_QUEST_PATH = "Sprites/Thumbs/thumb_quest/";
    static string THUMB_HERO_PATH = "Sprites/Thumbs/thumb_hero/";
    static string THUMB_ICON_PATH = "Sprites/Thumbs/thumb_icon/";
    static string THUMB_ITEM_PATH = "Sprites/Thumbs/thumb_item/";
    static string THUMB_TREASURE_PATH = "Sprites/Thumbs/thumb_treasure/";
    static string UI_HERO_FRAME_PATH = "Sprites/ui_hero_frame/";
    static string COUNTRY_FLAG_PATH = "Sprites/ui_flag/";

    #region Thumbs
    public static Sprite LoadQuestIcon(int id)
    {
        Sprite[] sprites = LoadSpritesFromResourcesOrCache(THUMB_QUEST_PATH);
        foreach (Sprite sprite in sprites)
        {
            // Ordinal comparison matches exact characters with no culture rules; for example, id 3
            // matches both "3_a" and "30".
            if (sprite.name.StartsWith(id.ToString(), StringComparison.Ordinal))
            {
                return sprite;
            }
        }

        return null;
    }

    public static Sprite LoadHeroIcon(int id)
    {
        Sprite[] sprites = LoadSpritesFromResourcesOrCache(THUMB_HERO_PATH);
        foreach (Sprite sprite in sprites)
        {
            if (sprite.name.StartsWith(id.ToString(), StringComparison.Ordinal))
            {
                return sprite;
            }
        }

        return null;
    }

    public static Sprite LoadHeroFrame(Attr attr, int grade)
    {
        Sprite[] sprites = LoadSpritesFromResourcesOrCache(UI_HERO_FRAME_PATH);
        foreach (Sprite sprite in sprites)
        {
            // The prefix joins the attribute enum name and the grade; for example, grade 2 gives
            // "hero_border_<attr>_2".
            if (sprite.name.StartsWith($"hero_border_{attr.ToString()}_{grade}", StringComparison.Ordinal))
            {
                return sprite;
            }
        }

        return null;
    }

    public static Sprite LoadIcon(ATKType type)
    {
        Sprite[] sprites = LoadSpritesFromResourcesOrCache(THUMB_ICON_PATH);
        foreach (Sprite sprite in sprites)
        {
            // Attack-type and attribute icons share one folder and are kept apart only by the
            // icon_type_ and icon_attr_ prefixes.
            if (sprite.name.StartsWith("icon_type_" + type.ToString(), StringComparison.Ordinal))
            {
                return sprite;
            }
        }

        return null;
    }
    
    public static Sprite LoadIcon(Attr type)
    {
        Sprite[] sprites = LoadSpritesFromResourcesOrCache(THUMB_ICON_PATH);
        foreach (Sprite sprite in sprites)
        {
            if (sprite.name.StartsWith("icon_attr_" + type.ToString(), StringComparison.Ordinal))
            {
                return sprite;
            }
        }

        return null;
    }

    public static Sprite LoadGemIcon(Gem id, bool small = false)
    {
        Sprite[] sprites = LoadSpritesFromResourcesOrCache(THUMB_ITEM_PATH);
        foreach (Sprite sprite in sprites)
        {
            // Uses the Gem enum's numeric value, adding _S for the small variant; value 5 with
            // small gives "5_S", while "5" without small also matches "5_S".
            if (sprite.name.StartsWith((int)id + (small?"_S":""), StringComparison.Ordinal))
            {
                return sprite;
            }
        }

        return null;
    }
    
    public static Sprite LoadBadgeIcon(Badge id, bool small = false)
    {
        Sprite[] sprites = LoadSpritesFromResourcesOrCache(THUMB_ITEM_PATH);
        foreach (Sprite sprite in sprites)
        {
            // Badges use the same folder and naming as gems, so a badge and a gem with equal
            // numeric values resolve to the same sprite.
            if (sprite.name.StartsWith((int)id + (small?"_S":""), StringComparison.Ordinal))
            {
                return sprite;
            }
        }

        return null;
    }
    
    public static Sprite LoadTreasureIcon(int id)
    {
        Sprite[] sprites = LoadSpritesFromResourcesOrCache(THUMB_TREASURE_PATH);
        foreach (Sprite sprite in sprites)
        {
            if (sprite.name.StartsWith(id.ToString(), StringComparison.Ordinal))
            {
                return sprite;
            }
        }

        return null;
    }
    
    public static Sprite LoadTrainingIcon(int id)
    {
        // Training icons are matched by numeric prefix in the folder shared with type and
        // attribute icons.
        Sprite[] sprites = LoadSpritesFromResourcesOrCache(THUMB_ICON_PATH);
        foreach (Sprite sprite in sprites)
        {
            if (sprite.name.StartsWith(id.ToString(), StringComparison.Ordinal))
            {
                return sprite;
            }
        }

        return null;
    }
    #endregion

    static Sprite[] LoadSpritesFromResourcesOrCache(string path)
    {
        Sprite[] sprites = null;

        spritesCache.TryGetValue(path, out sprites);
        
        // A missing entry leaves sprites null and triggers a load. Resources.LoadAll returns an
        // empty array for a folder with no sprites, so empty results are cached too and the folder
        // is not loaded again.
        if (sprites == null)
        {
            sprites = Resources.LoadAll<Sprite>(path);
            spritesCache[path] = sprites;
        }

        return sprites;
    }
    
    /// <summary>
    /// Static and never cleared, so every loaded sprite array stays referenced for the rest of the
    /// run.
    /// </summary>
    static Dictionary<string, Sprite[]> spritesCache = new Dictionary<string, Sprite[]>();
}
