/*
 * Holds one macro: its reference id, name, combo flag, command type and its list of COMMAND_MACROS
 * entries. The constructor starts with RefId -1, an empty name, no combo, the UNKNOWN type and an
 * empty list, so a new instance always has a list.
 */
using System;
using System.Collections.Generic;

namespace BravoTor
{
    public class FWMacros
    {
        private Int32    m_RefId;
        private String   m_macroName;
        private bool     m_bIsCombo;
        private FW_COMMAND_TYPE  m_CmdType;
        /// <summary>
        /// This public field and ListMacros expose the same list. Assigning ListMacros replaces it,
        /// and null can be assigned.
        /// </summary>
        public List<COMMAND_MACROS> m_listMacros;


        public         FWMacros()
        {
            m_RefId =-1 ;
            m_macroName = String.Empty;
            m_bIsCombo = false;
            m_listMacros = new List<COMMAND_MACROS>();
            m_CmdType = FW_COMMAND_TYPE.UNKNOWN;
        }

        public Int32 RefId
        {
            get { return m_RefId; }
            set { m_RefId = value; }
        }

        public String MacroName
        {
            get { return m_macroName; }
            set { m_macroName = value; }
        }

        public bool IsCombo
        {
            get { return m_bIsCombo; }
            set { m_bIsCombo = value; }
        }

        public List<COMMAND_MACROS> ListMacros
        {
            get { return m_listMacros; }
            set { m_listMacros = value; }
        }

        public FW_COMMAND_TYPE CommandType
        {
            get { return m_CmdType; }
            set { m_CmdType = value; }
        }
    }
}
