/*
 * Turns the variable lists of an input and an output IOcs into declaration lines of the form "name
 * As type", one list per side, and records the first-named entry of each side. The side with the
 * smaller Dimension first receives a "_CFG_ETH_FREE_(n)" line, n being the byte difference.
 * Variables are then emitted from last to first, each data type mapped to a target type name, and
 * an unknown type throws and aborts construction. _AddInput and _AddOut put dummy one-char lines
 * at the front of a list.
 */
using System;
using System.Collections.Generic;

namespace PxEtCatConfig
{
    class IoVar
    {
        /// <summary>
        /// Filled by the constructor in reverse variable order, with any padding line first.
        /// </summary>
        IList<string> InputVar;
        IList<string> OutVar;
        /// <summary>
        /// "Name()" of the last variable, or "_CFG_ETH_FREE_()" when this side was padded; it stays
        /// empty for an unpadded side with no variables.
        /// </summary>
        string FirstVarInput;
        string FirstVarOut;
        public void _AddInput(int _Index)
        {
            
            // Index 0 puts the dummy ahead of the padding line and everything else, and each call
            // lands in front of the previous one.
            InputVar.Insert(0,"_Dummy_Input_Var_" + _Index.ToString() + " As char");
        }
        public void _AddOut(int _Index)
        {
            OutVar.Insert(0,"_Dummy_Output_Var_" + _Index.ToString() + " As char");
        }
        public IoVar(IOcs VarInput, IOcs VarOut)
        {
            InputVar = new List<string>();
            OutVar = new List<string>();
            FirstVarInput = "";
            FirstVarOut = "";
            // Check Size Input_Output


            if(VarInput.Dimension > VarOut.Dimension)
            {
                // Mancano byte dalla parte Uscite
                int t_size = VarInput.Dimension - VarOut.Dimension;
                // Example: input Dimension 10 and output 6 give "_CFG_ETH_FREE_(4) as char" as the
                // first output line; equal dimensions add nothing to either list.
                OutVar.Add("_CFG_ETH_FREE_(" + t_size.ToString() + ") as char");
                FirstVarOut = "_CFG_ETH_FREE_()";

            }
            else if (VarOut.Dimension > VarInput.Dimension)
            {
                int t_size = VarOut.Dimension - VarInput.Dimension;
                InputVar.Add("_CFG_ETH_FREE_(" + t_size.ToString() + ") as char");
                FirstVarInput = "_CFG_ETH_FREE_()";
            }


            // Reverse walk: the first iteration, at the last index, supplies FirstVarInput unless
            // padding already set it.
            for (int i = VarInput.Variable.Count - 1; i >= 0; i--)
            {
                if ((i == VarInput.Variable.Count-1) && FirstVarInput == "") 
                {
                    FirstVarInput = VarInput.Variable[i].Name + "()";
                }
                // SINT and BYTE map to char, USINT to uchar, INT to int, UINT and WORD to uint,
                // and DINT and UDINT both to long.
                if (VarInput.Variable[i].DataType == "SINT")
                {
                    InputVar.Add(VarInput.Variable[i].Name + " As char");
                }
                else if (VarInput.Variable[i].DataType == "USINT")
                {
                    InputVar.Add(VarInput.Variable[i].Name + " As uchar");
                }
                else if (VarInput.Variable[i].DataType == "INT")
                {
                    InputVar.Add(VarInput.Variable[i].Name + " As int");
                }
                else if (VarInput.Variable[i].DataType == "UINT")
                {
                    InputVar.Add(VarInput.Variable[i].Name + " As uint");
                }
                else if (VarInput.Variable[i].DataType == "DINT")
                {
                    InputVar.Add(VarInput.Variable[i].Name + " As long");
                }
                else if (VarInput.Variable[i].DataType == "UDINT")
                {
                    InputVar.Add(VarInput.Variable[i].Name + " As long");
                }
                else if (VarInput.Variable[i].DataType == "WORD")
                {
                    InputVar.Add(VarInput.Variable[i].Name + " As uint");
                }
                else if (VarInput.Variable[i].DataType == "BYTE")
                {
                    InputVar.Add(VarInput.Variable[i].Name + " As char");
                }
                else
                {
                    // Any other type, a null DataType included, throws with the type and the
                    // variable name, so the constructor never completes.
                    throw new Exception("Type " + VarInput.Variable[i].DataType + " Not supported" + 
                        "\nVariable " + VarInput.Variable[i].Name);
                }
                
            }
            // Crezione file Out
            for (int i = VarOut.Variable.Count - 1; i >= 0; i--)
            {
                // The output side uses the same table; only the order of the type tests differs.
                if ((i == VarOut.Variable.Count-1) && FirstVarOut == "")
                {
                    FirstVarOut = VarOut.Variable[i].Name + "()";
                }
                // The output map matches the input map.
                if (VarOut.Variable[i].DataType == "SINT")
                {
                    OutVar.Add(VarOut.Variable[i].Name + " As char");
                }
                else if (VarOut.Variable[i].DataType == "USINT")
                {
                    OutVar.Add(VarOut.Variable[i].Name + " As uchar");
                }
                else if (VarOut.Variable[i].DataType == "INT")
                {
                    OutVar.Add(VarOut.Variable[i].Name + " As int");
                }
                else if (VarOut.Variable[i].DataType == "UINT")
                {
                    OutVar.Add(VarOut.Variable[i].Name + " As uint");
                }
                else if (VarOut.Variable[i].DataType == "DINT")
                {
                    OutVar.Add(VarOut.Variable[i].Name + " As long");
                }
                else if (VarOut.Variable[i].DataType == "WORD")
                {
                    OutVar.Add(VarOut.Variable[i].Name + " As uint");
                }
                else if (VarOut.Variable[i].DataType == "UDINT")
                {
                    OutVar.Add(VarOut.Variable[i].Name + " As long");
                }
                else if (VarOut.Variable[i].DataType == "BYTE")
                {
                    OutVar.Add(VarOut.Variable[i].Name + " As char");
                }
                else
                {

                    throw new Exception("Type " + VarOut.Variable[i].DataType + " Not supported" +
                        "\nVariable " + VarOut.Variable[i].Name);
                }
            }
        }
        /// <summary>
        /// Returns the internal list itself, so changes made by a caller reach this object.
        /// </summary>
        public IList<string> GetVarInput
        {
            get
            {
                return InputVar;
            }
        }
        public IList<string> GetVarOut
        {
            get
            {
                return OutVar;
            }
        }
        public string PuntInput
        {
            get { return FirstVarInput; }
        }
        public string PuntOut
        {
            get { return FirstVarOut; }
        }

    }
}
