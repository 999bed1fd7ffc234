/*
 * Computes the chance of each item grade resulting from a craft, from the grades of the materials
 * chosen for it. When all inputs share one grade, that grade is certain. Otherwise several
 * weighted rows of candidate grades are built from the minimum, maximum, average and median; each
 * grade's points are summed across the rows and then normalized. GetNumericRange turns the
 * probabilities into cumulative boundaries running from 0 to 1. The CraftOrder overload first
 * flattens the order's selected grades, and the row coefficients come from the current static hero
 * data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Assets.Plugins.Runtime.Library.Extensions;

using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;

namespace Assets.Model.Base.Gameplay.Hero.Data
{
  public static class CraftProbabilitiesHelper
  {
    /// <summary>
    /// Only MinGradeRow, BetterMinRow and UpperAverageGradeRow read a coefficient from static hero
    /// data, and only BetterMinRow also reads a weight; every other row scores with coefficient 1
    /// and weight 1.
    /// </summary>
    public enum CraftProbabilityDataTypeId
    {
      GradesRange              = 1,

      AvgRow                   = 2,
      MedianRow                = 3,

      AvgRoundedRow            = 4,

      MinGradeRow              = 5,

      BetterMinRow             = 6,

      UpperAverageGradeRow     = 7,
    }

    /// <summary>
    /// One row of candidate grades; a grade's points in a row are its occurrence count times the
    /// weight times the coefficient.
    /// </summary>
    private class CraftProbabilityData
    {
      private readonly double _coef;

      private readonly double _weight;

      private readonly List<int> _values;

      public CraftProbabilityData(CraftProbabilityDataTypeId typeId, IEnumerable<int> values)
      {
        _values = values.ToList();

        switch (typeId)
        {
          case CraftProbabilityDataTypeId.MinGradeRow:
            _coef = StaticData.Current.HeroData.MinGradeProbabilityCoef;
            _weight = 1;
            break;
          case CraftProbabilityDataTypeId.BetterMinRow:
            _coef = StaticData.Current.HeroData.BetterMinGradeProbabilityCoef;
            _weight = StaticData.Current.HeroData.BetterMinGradeWeight;
            break;
          case CraftProbabilityDataTypeId.UpperAverageGradeRow:
            _coef = StaticData.Current.HeroData.UpperAverageGradeProbabilityCoef;
            _weight = 1;
            break;
          default:
            _coef = 1;
            _weight = 1;
            break;
        }
      }

      public double GetValue(int grade)
      {
        if (_values.IsNullOrEmpty() || !_values.Contains(grade))
          return 0;

        // Example: for values {2, 2, 3} with weight 1 and coefficient 1.5, grade 2 scores 3 and
        // grade 3 scores 1.5.
        return _values.Count(v => v == grade) * _weight * _coef;
      }
    }

    /// <summary>
    /// Гененирует массив диапозонов на числовой прямой, с отностительными размерами в соответствии
    /// с каждым уровнем крафта
    /// </summary>
    public static List<double> GetNormalizedProbabilitiesRange(CraftOrder order)
    {
      // Cписок уровней выбранных материалов
      List<int> materialsGrades = GetGrades(order.SelectedMaterialGradesByType);

      // A missing coefficient on the order becomes 0.
      return GetNormalizedProbabilitiesRange(materialsGrades, order.AdditionalProbabilityCoef.GetValueOrDefault());
    }

    public static List<double> GetNormalizedProbabilitiesRange(List<int> materialGrades, double additionalProbability = 0)
    {
      List<double> gradeProbArray = CalcCraftProbabilities(materialGrades, additionalProbability);
      return GetNumericRange(gradeProbArray);
    }

    /// <summary>
    /// Даёт список вероятностей выпадения каждого из существующих уровней
    /// </summary>
    /// <param name="materialGrades">Спискок уровней выбранных для крафта ресурсов</param>
    public static List<double> CalcCraftProbabilities(List<int> materialGrades, double additionalProbability = 0)
    {
      // Expects at least one grade. When all grades are equal, that grade gets probability 1 and
      // the rest get 0, so the grade must be below GradesCount.
      int firstGrade = materialGrades[0];
      if (materialGrades.All(g => g == firstGrade))
      {
        var probabilities = Enumerable.Repeat(0.0, StaticHeroData.GradesCount).ToList();
        probabilities[firstGrade] = 1;
        return probabilities; // все ресурсы одинакового уровня, на выходе один артефакт такого же уровня
      }
      int minGrade = materialGrades.Min();
      int maxGrade = materialGrades.Max();

      double avgGrade = materialGrades.Average();
      int avgLowGrade = (int)Math.Floor(avgGrade);
      int avgHighGrade = (int)Math.Ceiling(avgGrade);

      double medianGrade = CalcMedian(materialGrades);

      // Example for grades {1, 1, 3}: the average is about 1.67 and the median is 1. The rows are
      // {1,2,3}, {1,1,2,2}, {1,1,1,1}, {1,1,2,2}, {1,1}, {2} and {2}. If all coefficients and
      // weights were 1, the points would be 11, 7 and 1, giving probabilities of 11/19, 7/19 and
      // 1/19.
      var gradePointsParts = new List<CraftProbabilityData>
        {
          // ряд диапазона доступных уровней
          new CraftProbabilityData(CraftProbabilityDataTypeId.GradesRange, Enumerable.Range(minGrade, maxGrade - minGrade + 1)),
          new CraftProbabilityData(CraftProbabilityDataTypeId.AvgRow, GetConstituentsOfNumber(avgGrade)),
          new CraftProbabilityData(CraftProbabilityDataTypeId.MedianRow, GetConstituentsOfNumber(medianGrade)),
          new CraftProbabilityData(CraftProbabilityDataTypeId.AvgRoundedRow, new[] {avgLowGrade, avgLowGrade, avgHighGrade, avgHighGrade}),
          new CraftProbabilityData(CraftProbabilityDataTypeId.MinGradeRow, new[] { minGrade, minGrade }),
          new CraftProbabilityData(CraftProbabilityDataTypeId.BetterMinRow, new[] {minGrade + 1}),
          new CraftProbabilityData(CraftProbabilityDataTypeId.UpperAverageGradeRow, new[] {avgHighGrade}),
        };

      // Grades below the minimum or above the maximum score 0, because every row names only grades
      // between them; this includes minGrade + 1, which cannot exceed the maximum when the grades
      // differ.
      double[] gradePoints = new double[StaticHeroData.GradesCount];
      for (int grade = 0; grade < gradePoints.Length; grade++)
        gradePoints[grade] = gradePointsParts.Sum(d => d.GetValue(grade));

      // Each grade's points are divided by the total, so the list sums to 1.
      return gradePoints.Select(p => p / gradePoints.Sum()).ToList();
    }

    /// <summary>
    /// Concatenates every type's grade list in dictionary order, so a type with several selected
    /// grades contributes each of them.
    /// </summary>
    private static List<int> GetGrades(Dictionary<int, List<int>> materialGradesByType)
    {
      if (materialGradesByType.Values.All(v => v.Count == 1)) //for each material type can be chosen only one grade
      {
        return materialGradesByType.Values.SelectMany(v => v).ToList();
      }
      else
      {
        var adjustedList = new List<int>();

        foreach (int type in materialGradesByType.Keys)
        {
          if (materialGradesByType[type].Count == 1)
            adjustedList.Add(materialGradesByType[type][0]);
          else
            adjustedList.AddRange(materialGradesByType[type]);
        }

        return adjustedList;
      }
    }

    /// <summary>
    /// Approximates a value with four integers built from its floor and ceiling in quarter steps,
    /// rounding down. For 2.6 the remainder is 0.6, and 0.6 / 0.25 truncates to 2, giving {2, 2, 3,
    /// 3}. A whole number yields four copies of itself.
    /// </summary>
    private static IEnumerable<int> GetConstituentsOfNumber(double value)
    {
      int lowConstituent = (int)Math.Floor(value);
      int highConstituent = (int)Math.Ceiling(value);
      double remainder = value - lowConstituent;
      int highConstituentCount = (int)(remainder / 0.25); //frequency of the higher constituent repetition
      int lowConstituentCount = 4 - highConstituentCount;
      var constituents = new List<int>();
      constituents.AddRange(Enumerable.Repeat(lowConstituent, lowConstituentCount));
      constituents.AddRange(Enumerable.Repeat(highConstituent, highConstituentCount));
      return constituents;
    }
    
    /// <summary>
    /// Sorts a copy of the list. With an even count it averages the two middle values, so {1, 2, 4,
    /// 5} gives 3.
    /// </summary>
    private static double CalcMedian(List<int> source)
    {
      int size = source.Count;
      int mid = size/2;
      var sorted = source.OrderBy(g => g).ToList();
      double median = (size%2 != 0) ? sorted[mid] : (sorted[mid] + (double) sorted[mid - 1])/2;
      return median;
    }

    /// <summary>
    /// Produces cumulative boundaries, one more than the input count. For example, {0.5, 0.3, 0.2}
    /// becomes {0, 0.5, 0.8, 1.0}, so grade i spans entry i to entry i + 1.
    /// </summary>
    private static List<double> GetNumericRange(List<double> probabilities)
    {
      var gradePoints = new List<double> {0};
      for (int i = 0; i < probabilities.Count; i++)
      {
        gradePoints.Add(gradePoints[i] + probabilities[i]);
      }
      return gradePoints;
    }
  }
}
