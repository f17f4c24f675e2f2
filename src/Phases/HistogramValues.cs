/*
 * Parses one comma-separated histogram line into Min, Max and 16 bucket counts, and keeps the
 * player's value as Current. Each field goes through int.TryParse, so an empty or non-numeric
 * field, such as the one after a trailing comma, becomes 0. Best is never set here.
 */
using System;
using System.Linq;
using UnityEngine;

namespace GameCore.Phases
{
    public class HistogramValues
    {
        public const int BucketCount = 16;
        
        public int Min;
        public int Max;
        public int Current;
        public int Best;
        public int[] BucketCounts;

        public HistogramValues(string histogramLine, int current)
        {
            // min,max,b0,b1,b2,b3,b4,b5,b6,b7,b8,b9,b10,b11,b12,b13,b14,b15,
            var split = histogramLine.Split(',').Select(x =>
            {
                int result;
                int.TryParse(x, out result);
                return result;
            }).ToArray();
            
            // Expects at least Min, Max and 16 buckets, so 18 fields.
            if (split.Length < 2 + BucketCount)
            {
                Debug.LogError("Invalid histogram line: " + histogramLine);
            }

            // Example: Min 0 and Max 160 give buckets 10 wide, so b0 covers 0 to 10 and b15 covers
            // 150 to 160.
            Min = split[0];
            Max = split[1];
            // b0 is [min, min + range/16]
            // b1 is [min + range/16, min + range/16*2]
            // ..
            // b15 is [min + range/16*15, min + range/16*16]
            
            BucketCounts = new int[BucketCount];
            for (int i = 0; i < BucketCounts.Length; i++)
                BucketCounts[i] = split[i + 2];

            Current = current;
        }
    }
}
