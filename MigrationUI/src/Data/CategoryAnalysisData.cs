/*
 * Maps source (Iv3) categories to destination (Iv4) categories and resolves lookups by id, by
 * object reference or by source album id. Each lookup first tries the mapped keys directly, then
 * recursively searches every mapped key's subcategory tree, so a nested category resolves to the
 * destination category of its mapped ancestor. CategoryMap and Operation are public fields filled
 * by callers; these methods only read them, apart from the result list that GetIv4Categories
 * builds.
 */
namespace MigrationUI.Data
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using ImageVault.Common.Data;
  using MigrationUI.Data;
  using MigrationUI.Data.Iv3;

  public class CategoryAnalysisData : AnalysisData
  {
    public Dictionary<Iv3Category, Category> CategoryMap;

    public Dictionary<Iv3Category, MigrationOperation> Operation;

    public CategoryAnalysisData() : base()
  {
      CategoryMap = new Dictionary<Iv3Category, Category>();
      Operation = new Dictionary<Iv3Category, MigrationOperation>();
    }

    /// <summary>
    /// Yields -1 when neither a mapped key nor any nested subcategory has the id.
    /// </summary>
    public int GetIv4Id(int iv3Id)
    {
        var cat = GetIv4Category(iv3Id);
        if (cat == null) return -1;
        else return cat.Id;
    }

    /// <summary>
    /// Reverse lookup by a linear scan of the map values; the first destination id match wins, and
    /// an unmatched scan returns a default pair whose Key is null, giving -1.
    /// </summary>
    public int GetIv3Id (int iv4Id)
    {
        var pair = CategoryMap.FirstOrDefault(
            entry => entry.Value.Id == iv4Id
            );
        if (pair.Key != null)
        {
            return pair.Key.Id;
        }

        return -1;
    }

    /// <summary>
    /// For example, id 7 nested under mapped key id 2 returns the destination category mapped for
    /// key 2; the first mapped key whose subtree contains the id wins.
    /// </summary>
    public Category GetIv4Category(int iv3CategoryId)
    {
        var pair = CategoryMap.FirstOrDefault(
            entry => entry.Key.Id == iv3CategoryId
            );

        if (pair.Value != null)
        {
            return pair.Value;
        }

        // if iv3 cat sub list contains target, return related iv4 cat
        foreach (var cat in CategoryMap.Keys)
        {
            var iv3SubCat = _findTopParentIv3Category(iv3CategoryId, cat.Categories);
            if (iv3SubCat != null)
            {
                return CategoryMap.FirstOrDefault(
                    entry => entry.Key.Id == cat.Id
                    ).Value;
            }
        }

        return null;
    }

    /// <summary>
    /// Utility method for finding top parent iv3 a category (eg. sub sub category of sub category of category)
    /// </summary>
    private Iv3Category _findTopParentIv3Category (int iv3CategoryId, IEnumerable<Iv3Category> list)
    {
        // Depth-first, pre-order search that returns the node whose id matches, or null when the
        // subtree has none.
        foreach (var item in list)
        {
            if (item.Id == iv3CategoryId) return item;

            var top = _findTopParentIv3Category(iv3CategoryId, item.Categories);
            if (top != null) return top;
        }

        return null;
    }

    /// <summary>
    /// Gets all Iv4Category related to iv3Category by mapping. that means if this iv3Category is the one mapped or 
    /// is a sub category to the one mapped it will return that one Iv4Category
    /// </summary>
    public Category GetIv4Category(Iv3Category iv3Cat)
    {
      // Contains uses the dictionary's key comparison, while the subtree search below matches by
      // reference.
      if (CategoryMap.Keys.Contains(iv3Cat))
      {
        return CategoryMap[iv3Cat];
      }

      // Find the top parent
      foreach (var parentCategory in CategoryMap.Keys)
      {
        var result = this._findTopParentIv3Category(iv3Cat, parentCategory.Categories);
        if (result == null) continue;

        if (CategoryMap.Keys.Contains(parentCategory))
        {
          return CategoryMap[parentCategory];
        }

        return new Category();
      }

      return null;
    }

    private Iv3Category _findTopParentIv3Category(Iv3Category iv3Cat, IEnumerable<Iv3Category> list)
    {
      foreach (var item in list)
      {
        // Compares references, so an equal copy of a category is not matched.
        if (item == iv3Cat) return item;

        var top = this._findTopParentIv3Category(iv3Cat, item.Categories);
        if (top != null) return top;
      }


      return null;
    }

    public Iv3Category FindCategoryBySourceAlbumId(int sourceAlbumId)
    {
      // Only keys with a SourceAlbumId other than -1 start the search, but nested subcategories
      // are checked whatever their own SourceAlbumId is.
      return this._innerFindBySourceAlbumId(sourceAlbumId, this.CategoryMap.Keys.Where(k => k.SourceAlbumId != -1));
    }

    private Iv3Category _innerFindBySourceAlbumId(int sourceAlbumId, IEnumerable<Iv3Category> list)
    {
      // Loop on current list
      foreach (var item in list)
      {
        if (item.SourceAlbumId == sourceAlbumId)
        {
          return item;
        }

        var result = this._innerFindBySourceAlbumId(sourceAlbumId, item.Categories);
        if (result != null) return result;
      }

      return null;
    }


    /// <summary>
    /// A mapped key gives a one-element list; otherwise the list may hold entries from several
    /// mapped keys, and it is empty when nothing matches.
    /// </summary>
    public IEnumerable<Category> GetIv4Categories(Iv3Category iv3AlbumCategory)
    {
      List<Category> resultList = new List<Category>();
      if (this.CategoryMap.Keys.Contains(iv3AlbumCategory))
      {
        resultList.Add(this.CategoryMap[iv3AlbumCategory]);
        return resultList;
      }

      // Find the top parent
      foreach (var cat in this.CategoryMap.Keys)
      {
        // For key K with child A whose child B is the target, this appends B.Iv4Cat and then
        // A.Iv4Cat, and the line below appends CategoryMap[K].
        var result = this._findTopParentIv3Categories(resultList, iv3AlbumCategory, cat);
        if (result == null) continue;

        if (this.CategoryMap.Keys.Contains(cat))
        {
          resultList.Add(this.CategoryMap[cat]);
        }
      }

      return resultList;
    }

    /// <summary>
    /// Appends while the recursion unwinds, so entries run from the matched node up to the direct
    /// child of parentCategory.
    /// </summary>
    private Iv3Category _findTopParentIv3Categories(List<Category> resultList, Iv3Category iv3Cat, Iv3Category parentCategory)
    {
      foreach (var item in parentCategory.Categories)
      {
        if (item == iv3Cat)
        {
          resultList.Add(item.Iv4Cat);
          return item;
        }

        var top = this._findTopParentIv3Categories(resultList, iv3Cat, item);
        if (top != null)
        {
          resultList.Add(item.Iv4Cat);
          return top;
        }
      }


      return null;
    }
  }
}
