/*
 * Shared shape of a data block (name, enabled flag, numeric ID), plus a wrapper holding a list of
 * blocks and the last ID handed out.
 */
using System.Collections.Generic;

namespace DynamicMusic.Data
{
    public abstract class BaseDataBlock<T> where T: BaseDataBlock<T>
    {

        public string name { get; set; }
   
        public bool internalEnabled { get; set; }
     
        public uint constantID { get; set; }
    }


    public class DataWrapper<T>
    {
        public List<T> Blocks { get; set; }

        public uint LastConstantID { get; set; }
    }
}
