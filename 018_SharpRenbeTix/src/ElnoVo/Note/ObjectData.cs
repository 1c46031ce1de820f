/*
 * Maps an input slot index to an output index for each device. The base class keeps the index
 * unchanged. The device subclasses first set the slot count, 10 for finger or other input and 5
 * for pen, and then remap some slots in pen digitizer mode and for pen input.
 */
using System;
using System.Windows;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenControl;

namespace Sharp.RenbeTix.ElnoVo.Note
{
    public class BaseIndex : IIndex
    {
        internal int noOfOutPutControls;

        internal void InitializeOutputControlsCount(bool fingerOrOther)
        {
            this.noOfOutPutControls = fingerOrOther == true ? 10 : 5;
        }

        public virtual int GenerateIndex(bool fingerOrOther, int index)
        {
            return index;
        }

    }

    public class BigPad2Index : BaseIndex
    {
        public override int GenerateIndex(bool fingerOrOther, int index)
        {
            // The slot count has to be set first because the comparisons below depend on it.
            this.InitializeOutputControlsCount(fingerOrOther);

            if (MisaZo.InputRenderer.IsPenDigitizerMode == true)
            {
                // In digitizer mode the last slot, 4 for pen and 9 for finger, maps to 11; all
                // other indexes pass through unchanged.
                if (noOfOutPutControls - 1 == index)
                {
                    index = 11;
                    return index;
                }
                return index;
            }
            else
            {
                if (fingerOrOther == true)
                {
                    return index;
                }
                // Outside digitizer mode, pen indexes become negative and one-based: 0 gives -1
                // and 4 gives -5.
                index++;
                return -index;
            }
        }
    }

    public class SapphireIndex : BaseIndex
    {
        public override int GenerateIndex(bool fingerOrOther, int index)
        {
            this.InitializeOutputControlsCount(fingerOrOther);

            if (MisaZo.InputRenderer.IsPenDigitizerMode == true)
            {
                if (noOfOutPutControls - 1 == index)
                {
                    index = 11;
                    return index;
                }
                return index;
            }
            else
                return GetSapphireIndex(fingerOrOther, index);
        }

        /// <summary>
        /// For pen input with 5 slots, index 3 maps to 9 and index 4 maps to 10. Finger input and
        /// the lower pen indexes pass through unchanged.
        /// </summary>
        private int GetSapphireIndex(bool fingerOrOther, int index)
        {
            if (fingerOrOther == false)
            {
                if (noOfOutPutControls - 2 == index)
                {//No Item for Other Index in Sapphire.
                    index = 9; //But Other Input Item is available in Original File Condition
                    return index;
                }
                else if (noOfOutPutControls - 1 == index)
                {//No Item for Other Index in Sapphire
                    index = 10; // But Other Input Item is available in Original File condition.
                    return index;
                }
                return index;
            }
            return index;
        }
    }
}
