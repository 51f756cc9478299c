using EvvaTo.Utility;

namespace EvvaTo.Linkers.Arm
{
    public class Arm
    {
        /// <summary>
        /// Base of the frame-relative address space: an address a above START_VSTACK_CMP is treated
        /// as the slot at offset a - START_VSTACK from r4, so START_VSTACK - 8 becomes [r4,#-8] and
        /// START_VSTACK + 16 becomes [r4,#16].
        /// </summary>
        static public int         START_VSTACK   = 1879048192;
        /// <summary>
        /// Threshold tested with a strict greater-than by the load and store helpers; it sits 65536
        /// below START_VSTACK, so START_VSTACK_CMP itself and anything lower is handled as an
        /// absolute address through r6.
        /// </summary>
        static public int     START_VSTACK_CMP   = START_VSTACK - 65536;

        /// <summary>
        /// The value 16 equals the four 4-byte registers that push_pc stores with push
        /// {r4,r5,r6,lr}, the gap between r4 and anything the caller left above it.
        /// </summary>
        static public int PARSTACK_OFFSET        = 16;   /* 2 * 32 bits * 4 chiamate C */
        static public int VARSTACK_OFFSET        = -2;   /* word*/
        static public int         OFF_W          = 2;
        static public int         OFF_B          = 3;

        static public int          BASE_IFS      = 131072;
        static public int         BASE_NGM13     = 16384;
        static public int           BASE_NG29    = 1073872896;

        /// <summary>
        /// Absolute entry addresses of runtime routines; call_lib writes one as the 32-bit operand
        /// after C_JSRL, and the emitting method then drops the pushed arguments with add_sp.
        /// </summary>
        static public int         CALL_PROT      = 131444;
        static public int         CALL_UNPROT    = 131450;
        static public int         CALL_LTOF      = 131462;
        static public int         CALL_FTOL      = 131468;
        static public int         CALL_FADD      = 131474;
        static public int         CALL_FSUB      = 131480;
        static public int         CALL_FMUL      = 131486;
        static public int         CALL_FDIV      = 131492;
        static public int         CALL_FSQR      = 131498;
        static public int         CALL_FSIN      = 131504;
        static public int         CALL_FCOS      = 131510;
        static public int         CALL_FTAN      = 131516;
        static public int         CALL_FASIN     = 131522;
        static public int         CALL_FACOS     = 131528;
        static public int         CALL_FATAN     = 131534;

        /// <summary>
        /// Thumb instruction halfwords whose register and offset fields are either fixed by the
        /// name or left zero for a helper to OR in, as asm_str_r4 does with C_STR_R0_R4 | reg |
        /// (val &lt;&lt; 4); names ending in _R2 are the first halfword of a 32-bit register-offset
        /// form whose second halfword is emitted separately.
        /// </summary>
        static public int         C_STR_R0_R1    = 24584;        //   OK
        static public int         C_STR_R0_R1_R2 =    63553;      //   OK
        static public int         C_STRH_R0_R1   = 32776;        //   OK
        static public int         C_STRH_R0_R1_R2=    63521;      //   OK
        static public int         C_STRB_R0_R1   =    28680;      //   OK
        static public int         C_STRB_R0_R1_R2=21640;        //   OK
        static public int         C_STR_R0_R4    = 24608;        //   OK
        static public int         C_STR_R0_R6    = 24624;        //   OK
        static public int         C_STRB_R0_R6   = 28720;        //   OK
        static public int         C_STRH_R0_R6   = 32816;        //   OK
        static public int         C_STR_R0_R6_R2 =    63558;      //   OK
        static public int         C_STRH_R0_R6_R2=    63526;      //   OK
        static public int         C_STRB_R0_R6_R2=    21680;      //   OK
        static public int         C_STRB_R2_R6   = 28722;        //   OK

        static public int         C_LDR_R0_R1    = 26632; //       OK
        static public int         C_LDR_R0_R1_R2 =    63569; //    OK
        static public int         C_LDRH_R0_R1   = 34824;   //    OK
        static public int         C_LDRH_R0_R1_R2=    63537;   //   OK
        static public int         C_LDRB_R0_R1   =    30728;      //ok
        static public int         C_LDRB_R0_R1_R2=23688;    //OK 
        static public int         C_LDR_R0_R4    =26656;    //OK 
        static public int         C_LDR_R0_R6    = 26672;     //  OK
        static public int         C_LDRB_R0_R6   =  30768;    //  OK
        static public int         C_LDRH_R0_R6   =34864 ;     //  OK
        static public int         C_LDR_R1_R6    = 26673;     //  OK
        static public int         C_LDRB_R1_R6   =  30769;    //  OK
        static public int         C_LDRH_R1_R6   = 34865;     //  OK
        static public int         C_LDR_R2_R6    =26674;      //  OK
        static public int         C_LDRB_R2_R6   =  30770;    //  OK
        static public int         C_LDRH_R2_R6   =34866;      // OK 
        static public int         C_LDR_R0_R6_R2 =    63574;   //   OK
        static public int         C_LDRH_R0_R6_R2=    63542; //     OK
        static public int         C_LDRB_R0_R6_R2=    23728;  //     OK

        /// <summary>
        /// Second halfword written after the 32-bit *_R2 loads and stores; the listing beside each
        /// use shows SHIFT_2 giving [rX,r2,LSL #2] for words and SHIFT_1 giving LSL #1 for
        /// halfwords, so r2 counts elements rather than bytes.
        /// </summary>
        static public int         C_ST_LD_SHIFT_2= 34;//  OK
        static public int         C_ST_LD_SHIFT_1= 18;//  OK

        static public int         C_SXTH_R0      = 45568; //     OK
        static public int         C_SXTH_R1      = 45577; //     OK
        static public int         C_SXTH_R2      =   45586; //   OK
        static public int         C_SXTB_R0      =   45632; //   OK
        static public int         C_SXTB_R1      = 45641; //     OK
        static public int         C_SXTB_R2      =45650;  //     OK

        static public int        C_PUSH_R0      =46081;   //    OK
        static public int         C_PUSH_R2      = 46084; //    OK
        static public int        C_PUSH_R5      =  46112;  //   OK
        static public int        C_PUSH_LR      = 46448;  //   OK
        static public int        C_POP_R0       = 48129;   //  OK
        static public int        C_POP_R1       =48130;   //  OK
        static public int         C_POP_R2      =48132;    // OK 
        static public int         C_POP_PC      =48496;    // OK 
        static public int        C_MOV_R4_SP    =18028;    //  OK
        static public int        C_MOV_SP_R4    =18085;    //  OK
        static public int        C_MOV_R0_R1    = 8;    // OK
        static public int        C_MOV_R1_R0    =  17921;//  OK
        static public int        C_MOV_R2_R0    =  17922;//  OK
        static public int        C_CMP          =  17032;//  OK
        static public int        C_CMP_R0_0     =   10240;//  OK
        static public int        C_INC_R0       =  12289;    //OK
        static public int        C_DEC_R0       =14337;   // OK
        static public int        C_ADD          =6208 ;    // OK
        static public int        C_SUB          =6720;    // OK
        static public int        C_MUL          =17224 ;    // OK
        static public int        C_DIV_0        =  64401;//  OK
        static public int       C_DIV_1        =   61680;//  OK
        static public int       C_ADDW_R0_R4   =    61956;//  OK
        static public int       C_SUBW_R0_R4   =    62116;//  OK
        static public int        C_ANDS_R0_R1   =    16392;   // OK
        static public int        C_ANDS_R2_R0   =    16386;   // OK
        static public int       C_ORRS_R0_R1   =    17160; //  OK
        static public int       C_ORRS_R2_R0   =    17154; //  OK
        static public int       C_EORS_R0_R1   =    16456; //  OK
        static public int       C_NEG_R0       =    16960; //  OK
        static public int        C_NOT_R0       =  17344;   // OK
        static public int        C_NOT_R2       =  17362;   // OK
        static public int       C_LSL          =  16520;   // OK
        static public int       C_LSR          =  16584;   // OK
        static public int        C_LSRI         =  2048;    // OK
        static public int       C_LSL_R0_R2_31 =  2000;    // OK

        /// <summary>
        /// First halfwords of the wide conditional branches, each followed by C_BCOND_1; their
        /// offset bits are zero because asm_branch_code ORs the displacement in and would corrupt
        /// any bits already set.
        /// </summary>
        static public int       C_BEQW         =  61440;   // OK
        static public int       C_BNEW         =   61504;  // OK
        static public int       C_BLTW         =   62144;  // OK
        static public int       C_BGTW         =   62208;  // OK
        static public int       C_BLEW         =   62272;  // OK
        static public int       C_BGEW         =   62080;  // OK
        /// <summary>
        /// Halfword pair of the wide unconditional branch that jump emits, likewise with zero
        /// offset bits so a patcher can OR the displacement in.
        /// </summary>
        static public int      C_BW0          =   61440;    // OK
        static public int       C_BW1          =  36864;    // OK
        static public int       C_BCOND_1      =   32768;    // OK
        static public int       C_BLX_R0       =   18304;    // OK
        static public int       C_BLX_R5       =   18344;    // OK
        static public int       C_CBZ_R0       =   45312;    // OK

        /// <summary>
        /// Short branches emitted by branch_short_label with an empty low byte, which
        /// asm_branch_short_code fills with the 8-bit offset.
        /// </summary>
        static public int       C_BAL          =   57344;    // OK
        static public int       C_BEQ          =   53248;    // OK

        /// <summary>
        /// ITE halfwords: the first following instruction runs when the condition holds and the
        /// second when it does not, which cmp_eq..cmp_ge use to turn flags into 1 or 0.
        /// </summary>
        static public int       C_ITE_GE       =49068 ;    // OK
        static public int       C_ITE_EQ       =   48908;    // OK
        static public int       C_ITE_LT       =   49076;    // OK
        static public int       C_ITE_NE       =  48916;    // OK
        static public int       C_ITE_LE       =   49108;   // OK
        static public int       C_ITE_GT       =  49100;    // OK

        /// <summary>
        /// The instruction constants from here on, where used, go out through asm_code, asm_16 and
        /// asm_32 instead of the underscore variants, and their listing lines use D and A register
        /// names.
        /// </summary>
        static public int       C_PUSH_D1      =  12033;

        static public int       C_PUSH_K       =  12092;    // OK
        static public int       C_PUSH_AD_A6   =   18542;    // OK
        static public int       C_PUSH_AD_A7   =18543;

        static public int       C_MOV_D0_A0    =  8256;
        static public int       C_MOVB_D0_MEM  =  5056;
        static public int       C_MOVL_D0_A0   =  8576;
        static public int       C_MOVL_D1_MEM  =  9153;
        static public int       C_MOVL_D1_A6I  =  11585;   //      OK
        static public int       C_MOVL_A6I_A0  =  8302;
        static public int       C_MOVL_A0_D0   =  8240;
        static public int       C_MOVL_A0_D1   =  8752;

        static public int       C_MOVL_MEM_A0  =  8313;
        static public int       C_MOVL_PA0_D0  =  8208;
        static public int       C_MOVL_D0_PA0  =  8320;
        static public int       C_MOVL_D1_PA0D =  8513;
        static public int       C_MOVL_PA0D_D1 =  8744;

        static public int       C_CLR_D0       =17024;   //   OK
        static public int       C_ANDI_D0      =  640;
        static public int       C_TST_D0       =  19072;
        static public int       C_EORI         =  2688;    // OK

        static public int       C_JSRL         =   20153;
        static public int       C_LSL_D2_1     =  58250;
        static public int       C_LEA_A0       =   16889;

        /// <summary>
        /// More runtime entry addresses for call_lib: push_can calls the readobj entry, pop_can the
        /// sdodl entry and cmp_stackf CALL_FCMP.
        /// </summary>
        static public int       CALL_pxco_readobj=   132134;
        static public int       CALL_FCMP =131546;

        static public int       C_ADDI_D1=  1665;    // OK
        static public int       CALL_pxco_sdodl  =                   132110;
        static public int       C_CLR_D7=17031;
        static public int       C_MOVQ_K_D7=  32256;
        static public int       C_MOV_D7_D1=  8711;
        static public int       C_TST_0_D7=2055;

        static public int       C_BEQB=26368;
        static public int       C_BNEB=26112;
        static public int       C_BRAB=24576;

    
        /// <summary>
        /// Patches the wide conditional branch whose first byte is codice[pc] with displacement
        /// val, ORing into the zero fields left by jump_eq..jump_ge and jump_v. Bytes pc and pc+1
        /// are the low and high byte of the first halfword: bit 20 goes to bit 2 of pc+1 and bits
        /// 12-17 to byte pc; bits 18 and 19 go to bits 5 and 3 of pc+3, bits 9-11 to its low three
        /// bits and bits 1-8 to byte pc+2. Bit 0 is not stored. Example: val 0x104 becomes 0x100,
        /// so only 0x80 is ORed into byte pc+2.
        /// </summary>
        static public void asm_branch_code(int pc,int val)
        {
            // The displacement is reduced by 4 before encoding, matching the Thumb rule that a
            // branch counts from its own address plus 4.
            val-=4;
            PxArmCod32Net.codice[pc  +1]  |=(sbyte)( (val & 0x00100000)>>18);
            PxArmCod32Net.codice[pc  ]    |=(sbyte)( (val & 0x0003F000)>>12);
            PxArmCod32Net.codice[pc  +3]  |=(sbyte)((val & 0x00080000)>>16);
            PxArmCod32Net.codice[pc  +3]  |=(sbyte)((val & 0x00040000)>>13);
            PxArmCod32Net.codice[pc  +3]  |=(sbyte)((val & 0x00000E00)>>9);
            PxArmCod32Net.codice[pc  +2]  |=(sbyte) (((val & 0x000001FE)>>1)); 
        }

        /// <summary>
        /// Fills only the low byte of the 16-bit branch at pc with bits 1-8 of val - 4; because it
        /// ORs, that byte must still be zero as branch_short_label left it. Example: val 10 becomes
        /// 6 and 3 is ORed into the byte.
        /// </summary>
        static public void asm_branch_short_code(int  pc,int val)
        {
            val-=4;
            PxArmCod32Net.codice[pc  ]    |=(sbyte) (((val & 0x000001FE)>>1)); 
        }

        /// <summary>
        /// Patches a 32-bit unconditional branch such as the one jump emits: after the 4-byte
        /// adjustment, bit 24 goes to bit 2 of byte pc+1, bits 20-21 to its low two bits, bits
        /// 12-19 to byte pc, bits 9-11 to the low three bits of pc+3 and bits 1-8 to byte pc+2.
        /// </summary>
        static public void asm_branch_long_code(int  pc,int val)
        {
            val-=4;
            PxArmCod32Net.codice[pc  +1]  |=(sbyte)( (val & 0x1000000)>>22);
            PxArmCod32Net.codice[pc  +1]  |=(sbyte)( (val & 0x300000 )>>20);
            PxArmCod32Net.codice[pc  ]    |=(sbyte)( (val & 0xFF000)>>12);

            // Bits 23 and 22 are not stored directly: for a negative offset they are copied into
            // bits 5 and 3 of byte pc+3, for a non-negative one their inverses are, so each stored
            // bit is the original bit XNOR the sign bit 24. Example: offset 0x100 has both bits
            // clear, so both 0x20 and 0x08 get set.
            if(val<0)
            {
                if((val &   0x00800000)!=0)
                    PxArmCod32Net.codice[pc  +3]  |=(sbyte)(0x20);
                if((val &   0x00400000)!=0)
                    PxArmCod32Net.codice[pc  +3]  |=(sbyte)(0x08);
            }
            else
            {
                if((val &   0x00800000)==0)
                    PxArmCod32Net.codice[pc  +3]  |=(sbyte)(0x20);
                if((val &   0x00400000)==0)
                    PxArmCod32Net.codice[pc  +3]  |=(sbyte)(0x08);
            }
            PxArmCod32Net.codice[pc  +3]  |=(sbyte)((val & 0xE00)>>9);
            PxArmCod32Net.codice[pc  +2]  |=(sbyte)(((val & 0x1FE)>>1)); 
        }
        /// <summary>
        /// Fills the eight bytes of the movw/movt pair that call_label and push_label emit for r5
        /// with the 32-bit address addr, low half in the movw at pc and high half in the movt at
        /// pc+4. Each half is split the way asm_movw_reg splits it: top four bits into byte pc
        /// (pc+4), bit 11 into bit 2 of pc+1 (pc+5), bits 8-10 into bits 4-6 of pc+3 (pc+7) and the
        /// low byte into pc+2 (pc+6). Example: addr 0x12344 becomes 0x12345, giving halves 0x2345
        /// and 0x0001.
        /// </summary>
        static public void asm_call_code(int  pc,int addr)
        {
            
            // Setting bit 0 keeps a later blx through the loaded register in Thumb state.
            addr++;

            int  val=(int)(addr &  0xFFFF);
            PxArmCod32Net.codice[pc  ]    |=(sbyte) (val>>12);
            PxArmCod32Net.codice[pc  +1]  |=(sbyte)((val & 0x000800)>>9);
            // The immediate byte is assigned rather than ORed because it holds nothing else, while
            // byte pc+3 also carries the destination register written by asm_movw_reg and must be
            // ORed.
            PxArmCod32Net.codice[pc  +2]  =(sbyte) ((val & 0x0000FF));
            PxArmCod32Net.codice[pc  +3]  |=(sbyte)((val & 0x700)>>4);

            // 0xFFFF0000 is a uint literal, so the and happens in long arithmetic and the shift
            // yields the upper 16 bits as 0..65535 with no sign extension.
            val=(int)((addr&0xFFFF0000)>>16);
            PxArmCod32Net.codice[pc  +4]  |=(sbyte) (val>>12);
            PxArmCod32Net.codice[pc  +5]  |=(sbyte)((val&0x000800)>>9);
            PxArmCod32Net.codice[pc  +6]  =(sbyte)(val &0x0000FF);
            PxArmCod32Net.codice[pc  +7]  |=(sbyte)((val & 0x700)>>4);
        }
        /// <summary>
        /// Writes the same eight bytes as asm_call_code, including the Thumb bit, taking the upper
        /// half by shifting and then masking; both routes give the same 16-bit value.
        /// </summary>
        static public void asm_ld_label(int  pc,int addr)
        {
            addr++;

            int val=(int)( addr    & 0x0000FFFF);
            PxArmCod32Net.codice[pc  ]    |=(sbyte) (val>>12);
            PxArmCod32Net.codice[pc  +1]  |=(sbyte)((val & 0x000800)>>9);
            PxArmCod32Net.codice[pc  +2]  =(sbyte) ((val & 0x0000FF));
            PxArmCod32Net.codice[pc  +3]  |=(sbyte)((val & 0x700)>>4);

            val=(int)((addr >>16)    & 0x0000FFFF);
            PxArmCod32Net.codice[pc  +4]  |=(sbyte) (val>>12);
            PxArmCod32Net.codice[pc  +5]  |=(sbyte)((val & 0x000800)>>9);
            PxArmCod32Net.codice[pc  +6]  =(sbyte) ((val & 0x0000FF));
            PxArmCod32Net.codice[pc  +7]  |=(sbyte)((val & 0x700)>>4);
        }

        /// <summary>
        /// Emits movt reg,#val, which replaces the upper 16 bits of reg and keeps the lower ones,
        /// so it only makes sense after asm_movw_reg for the same register. The 16-bit val is split
        /// into its top four bits in the first halfword, bit 11 at bit 10 of that halfword, bits
        /// 8-10 at bits 12-14 of the second halfword and the low byte at its bottom, with reg in
        /// bits 8-11.
        /// </summary>
        static private void asm_movt_reg(int reg, int val)
        {
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   movt r{0},#{1:X04}H\t\t;",reg,val&0xffff);
            PxArmCod32Net.asm_code_((0xf2c0 | (val >>12))| ((val&0x0800)>>1));
            PxArmCod32Net.asm_16_(  ((reg << 8 ) |      ( val &0xff ))| ((val &0x0700)<<4) );
        }
        /// <summary>
        /// Emits movw reg,#val, which writes val zero-extended into reg, with the same field split
        /// as asm_movt_reg; with val 0 every immediate field is zero, as asm_call_code and
        /// asm_ld_label need when they OR an address in.
        /// </summary>
        static private void asm_movw_reg(int reg, int val)
        {
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   movw r{0},#{1:X04}H\t\t;",reg,val&0xffff);
            PxArmCod32Net.asm_code_((0xf240 | (val >>12))| ((val&0x0800)>>1));
            PxArmCod32Net.asm_16_((reg << 8 | ( val &0xff )) | ((val &0x0700)<<4) );
        }
        /// <summary>
        /// Address the generated code is assumed to hold in r6, so asm_movi_r6 can reach a nearby
        /// address with a short adds or subs. Because generated branches can make r6 differ between
        /// paths, plc_out and plc_ton save it before their first arm and put it back at the label
        /// of the second.
        /// </summary>
        static public int opt_r6 =-1;
        /// <summary>
        /// Sets r6 to val with the shortest code given opt_r6: a 16-bit adds or subs when val lies
        /// within 255 of it, nothing when equal, and otherwise a movw/movt pair. Example: with
        /// opt_r6 at 0x20100, val 0x20140 gives diff 64 and one adds r6,#64, while val 0x20300
        /// gives diff 512 and the full pair. The cache ends equal to val on every path.
        /// </summary>
        static private void asm_movi_r6(int val)
        {
            int diff= val-opt_r6;
            // A difference of 255 still uses the short form; 256 or more in either direction needs
            // the full load because the short immediate holds one byte.
            if(diff>0xff || diff<-0xff)
            {
                asm_movw_reg(6, val &0xffff);
                asm_movt_reg(6, (val>>16) &0xffff);
            }
            else if(diff>0)
            {
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   adds r6,#{0}H\t\t\t;",diff);
                PxArmCod32Net.asm_code_(0x3600 | (diff & 0xff));
            }
            else if(diff<0)
            {
                // Negated so that subs receives the magnitude in its 8-bit immediate.
                diff=-diff;
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   subs r6,#{0}H\t\t\t;",diff);
                PxArmCod32Net.asm_code_(0x3E00 | (diff & 0xff));
            }
            // The note naming the new r6 value is added only when an instruction was emitted.
            if(diff!=0)
                BuilderUtils.fprintf(PxArmCod32Net.t, "\t[r6:{0:X08}H]",val);
            opt_r6 = val;

        }


        /// <summary>
        /// Loads a constant into reg. Values from 0 to 127 use a 16-bit movs. Values outside
        /// that range use movw, plus movt when the value is negative or above 65535.
        /// </summary>
        static private void asm_movi_reg(int reg, int val)
        {
            // Example: 200 gives movw alone, 70000 gives movw 0x1170 then movt 0x0001, and -1
            // gives movw 0xFFFF then movt 0xFFFF.
            if((val>127 || val <0))
            {
                asm_movw_reg(reg, val &0xffff);
	            // Values from 128 to 65535 need no movt, since movw already clears the upper half.
	            if((val>65535 || val <0))
                    asm_movt_reg(reg, (val>>16) &0xffff);
            }
            else
            {
	            // Only the low byte is encoded here, so this form is used only for values
	            // from 0 to 127.
	            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   movs r{0},#{1:X02}H\t\t\t;",reg,val&0xff);
	            PxArmCod32Net.asm_code_(0x2000 | (reg<<8) | ( val &0xff ));
            }
        }

        /// <summary>
        /// Emits a word load of reg from r4+val in the shortest encoding: a 16-bit ldr for 4..124,
        /// a 32-bit form with a 12-bit offset up to 4092, and a 32-bit form with an 8-bit
        /// subtracted magnitude down to -252. An offset that is not a multiple of 4 reports
        /// "stack&lt;32 bit"; zero, 4096 and above, or -256 and below report "stack ovf"; neither
        /// case emits an instruction. Example: val -8 emits 0xF854 then 0x0C08 | (reg &lt;&lt; 12).
        /// </summary>
        static private void asm_ldr_r4(int reg, int val)
        {
	        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ldr r{0},[r4,#{1}]\t\t;",reg,val);
	        if ((val &3)!=0)
            {
	            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: stack<32 bit;");
                BuilderUtils.fprintf(PxArmCod32Net.ferr, "\r\n**** ERRORE: stack<32 bit;");
		        PxArmCod32Net.cerr++;
            }
            else if (val>0 && val<128)
                PxArmCod32Net.asm_code_(C_LDR_R0_R4 | reg | (val<<4));
            else if(val>0 && val<4096)
            {
                PxArmCod32Net.asm_code_(0xF8D4);
                PxArmCod32Net.asm_16_((reg<<12) | val);
            }
            else if(val<0 && val>-256)
            {
                PxArmCod32Net.asm_code_(0xF854);
                PxArmCod32Net.asm_16_((3<<10) | (reg<<12) | (-val));
            }
            else
            {
	            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: stack ovf;");
                BuilderUtils.fprintf(PxArmCod32Net.ferr, "\r\n**** ERRORE: stack ovf;");
	            PxArmCod32Net.cerr++;
            }
        }
        /// <summary>
        /// Emits r0 = r4 + val, using addw for val of zero or more and subw with the magnitude
        /// otherwise, so frame addresses from -4095 to 4095 are reachable; larger magnitudes report
        /// "stack ovf" and emit nothing.
        /// </summary>
        static private void asm_add_r0_r4(int val)
        {
            int code;
            if (val>=0)
            {
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   addw r0,r4,#{0}\t\t;",val);
                code = C_ADDW_R0_R4;
            }
            else
            {
	            val=-val;
	            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   subw r0,r4,#{0}\t\t;",val);
                code = C_SUBW_R0_R4;
            }
            if (val<4096)
            {
                // The 12-bit constant is split into bit 11, moved to bit 10 of the first halfword,
                // bits 8-10 at bits 12-14 of the second, and the low byte.
                PxArmCod32Net.asm_code_(code|((val&0x800)>>1));
                PxArmCod32Net.asm_16_(((val&0x700)<<4)|(val&0xff));
            }
            else
            {
	            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: stack ovf;");
	            BuilderUtils.fprintf(PxArmCod32Net.ferr, "\r\n**** ERRORE: stack ovf;");
	            PxArmCod32Net.cerr++;
            }
        }
        /// <summary>
        /// Halfword counterpart of asm_ldr_r4 with alignment 2: the 16-bit form covers 2..62 with
        /// val/2 in bits 6-10 (hence val &lt;&lt; 5), the 32-bit forms reach 4094 and -254. The
        /// halfword is zero-extended; callers needing a signed value add sxth.
        /// </summary>
        static private void asm_ldrh_r4(int reg, int val)
        {
	        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ldrh r{0},[r4,#{1}]\t;",reg,val);
	        if ((val &1)!=0)
            {
	            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: stack<16 bit;");
	            BuilderUtils.fprintf(PxArmCod32Net.ferr, "\r\n**** ERRORE: stack<16 bit;");
	            PxArmCod32Net.cerr++;
            }
            else if (val>0 && val<64)
                PxArmCod32Net.asm_code_(0x8820 | reg | (val<<5));
            else if(val>0 && val<4096)
            {
                PxArmCod32Net.asm_code_(0xF8B4);
                PxArmCod32Net.asm_16_((reg<<12) | val);
            }
            else if(val<0 && val>-256)
            {
                PxArmCod32Net.asm_code_(0xF834);
                PxArmCod32Net.asm_16_((3<<10) | (reg<<12) | (-val));
            }
            else
            {
	            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: stack ovf;");
	            BuilderUtils.fprintf(PxArmCod32Net.ferr, "\r\n**** ERRORE: stack ovf;");
	            PxArmCod32Net.cerr++;
            }
        }

        /// <summary>
        /// Byte counterpart with no alignment check: 1..31 fit the 16-bit form with val in bits
        /// 6-10, the 32-bit forms reach 4095 and -255, and zero reports "stack ovf". The byte is
        /// zero-extended.
        /// </summary>
        static private void asm_ldrb_r4(int reg, int val)
        {
	        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ldrb r{0},[r4,#{1}]\t;",reg,val);
	        if (val>0 && val<32)
                PxArmCod32Net.asm_code_(0x7820 | reg | (val<<6));
            else if(val>0 && val<4096)
            {
                PxArmCod32Net.asm_code_(0xF894);
                PxArmCod32Net.asm_16_((reg<<12) | val);
            }
            else if(val<0 && val>-256)
            {
                PxArmCod32Net.asm_code_(0xF814);
                PxArmCod32Net.asm_16_((3<<10) | (reg<<12) | (-val));
            }
            else
            {
	            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: stack ovf;");
	            BuilderUtils.fprintf(PxArmCod32Net.ferr, "\r\n**** ERRORE: stack ovf;");
	            PxArmCod32Net.cerr++;
            }
        }
        /// <summary>
        /// Word store of reg to r4+val with the same ranges, alignment rule and error reports as
        /// asm_ldr_r4.
        /// </summary>
        static private void asm_str_r4(int reg, int val)
        {
	        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   str r{0},[r4,#{1}]\t\t;",reg,val);
	        if ((val &3)!=0)
            {
	            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: stack<32 bit;");
	            BuilderUtils.fprintf(PxArmCod32Net.ferr, "\r\n**** ERRORE: stack<32 bit;");
	            PxArmCod32Net.cerr++;
            }
            else if (val>0 && val<128)
                PxArmCod32Net.asm_code_(C_STR_R0_R4 | reg | (val<<4));
            else if(val>0 && val<4096)
            {
                PxArmCod32Net.asm_code_(0xF8C4);
                PxArmCod32Net.asm_16_((reg<<12) | val);
            }
            else if(val<0 && val>-256)
            {
                PxArmCod32Net.asm_code_(0xF844);
                PxArmCod32Net.asm_16_((3<<10) | (reg<<12) | (-val));
            }
            else
            {
	            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: stack ovf;");
	            BuilderUtils.fprintf(PxArmCod32Net.ferr, "\r\n**** ERRORE: stack ovf;");
	            PxArmCod32Net.cerr++;
            }
        }

        /// <summary>
        /// Halfword store mirroring asm_ldrh_r4's ranges and checks; only the low 16 bits of reg
        /// are written.
        /// </summary>
        static private void asm_strh_r4(int reg, int val)
        {
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   strh r{0},[r4,#{1}]\t;",reg,val);
	        if ((val &1)!=0)
            {
	            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: stack<16 bit;");
	            BuilderUtils.fprintf(PxArmCod32Net.ferr, "\r\n**** ERRORE: stack<16 bit;");
	            PxArmCod32Net.cerr++;
            }
            else if (val>0 && val<64)
                PxArmCod32Net.asm_code_(0x8020 | reg | (val<<5));
            else if(val>0 && val<4096)
            {
                PxArmCod32Net.asm_code_(0xF8A4);
                PxArmCod32Net.asm_16_((reg<<12) | val);
            }
            else if(val<0 && val>-256)
            {
                PxArmCod32Net.asm_code_(0xF824);
                PxArmCod32Net.asm_16_((3<<10) | (reg<<12) | (-val));
            }
            else
            {
	            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: stack ovf;");
	            BuilderUtils.fprintf(PxArmCod32Net.ferr, "\r\n**** ERRORE: stack ovf;");
	            PxArmCod32Net.cerr++;
            }
        }

        /// <summary>
        /// Byte store mirroring asm_ldrb_r4's ranges; only the low 8 bits of reg are written.
        /// </summary>
        static private void asm_strb_r4(int reg, int val)
        {
	        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   strb r{0},[r4,#{1}]\t;",reg,val);
	        if (val>0 && val<32)
                PxArmCod32Net.asm_code_(0x7020 | reg | (val<<6));
            else if(val>0 && val<4096)
            {
                PxArmCod32Net.asm_code_(0xF884);
                PxArmCod32Net.asm_16_((reg<<12) | val);
            }
            else if(val<0 && val>-256)
            {
                PxArmCod32Net.asm_code_(0xF804);
                PxArmCod32Net.asm_16_((3<<10) | (reg<<12) | (-val));
            }
            else
            {
	            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: stack ovf;");
	            BuilderUtils.fprintf(PxArmCod32Net.ferr, "\r\n**** ERRORE: stack ovf;");
	            PxArmCod32Net.cerr++;
            }
        }

        /// <summary>
        /// Saves r4, r5, r6 and lr (16 bytes) and opens the "{" marker in the listing that
        /// return_call closes; begin_fun runs it before making r4 the frame base.
        /// </summary>
        static public void push_pc()
        {
            BuilderUtils.fprintf(PxArmCod32Net.t, " { ------------------------");
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   push {r4,r5,r6,lr}\t;");
            PxArmCod32Net.asm_code_(C_PUSH_LR);
        }
        /// <summary>
        /// Acts only when the current command string equals "_$PROT": a pending value is flushed to
        /// the stack before the runtime call, and errore is then cleared; for any other command
        /// nothing is emitted.
        /// </summary>
        static public void compila_PROT()
        {
            if (PxArmCod32Net.cmd == "_$PROT")
            {
                scrivi_push();
                call_lib("CALL_PROT",CALL_PROT);
                PxArmCod32Net.errore=0;
            }
        }

        /// <summary>
        /// Same as compila_PROT for "_$UNPROT" and CALL_UNPROT.
        /// </summary>
        static public void compila_UNPROT()
        {
            if (PxArmCod32Net.cmd == "_$UNPROT")
            {
                scrivi_push();
                call_lib("CALL_UNPROT",CALL_UNPROT);
                PxArmCod32Net.errore=0;
            }
        }

        /// <summary>
        /// Writes "pc BR8 LAnnnn" to jp with the pc read before the halfword is emitted, then emits
        /// code with an empty offset byte for asm_branch_short_code to fill. A listing line is
        /// written only for C_BAL and C_BEQ.
        /// </summary>
        static public void branch_short_label(int code, int label)
        {
            BuilderUtils.fprintf(PxArmCod32Net.jp, "{0} BR8 LA{1:D4}\r\n",PxArmCod32Net.pc,label);
            if (code==C_BAL)
	            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   b LA{0:D4}\t\t\t\t;",label);
            if (code==C_BEQ)
	            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   beq LA{0:D4}\t\t\t;",label);
	        PxArmCod32Net.asm_code_(code);
        }
        /// <summary>
        /// Defines label LAnnnn at the current pc by logging "LAnnnn pc" to lb; no code is emitted,
        /// so two labels can share one address.
        /// </summary>
        static public void plc_label(int labela)
        {
	        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\nLA{0:D4}:\t\t;",labela);
	        BuilderUtils.fprintf(PxArmCod32Net.lb, "LA{0:D4} {1}\r\n",labela,PxArmCod32Net.pc);
        }
        /// <summary>
        /// Branches to the label when bit 0 of r2 is clear: shifting r2 left by 31 into r0 keeps
        /// only that bit, now at bit 31, and the shift sets Z when the result is zero. r0 is
        /// overwritten.
        /// </summary>
        static public void jmp_plcz(int labela)
        {
	        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   lsl r0,r2,#31\t\t;");
	        PxArmCod32Net.asm_code_(C_LSL_R0_R2_31);
        	branch_short_label(C_BEQ, labela);
        }
        /// <summary>
        /// Writes r2's bit 0 to a target bit through Cp.set_bit and Cp.res_bit, inverted when neg
        /// is nonzero, using labels labela and labela+1: if the bit is clear jump to labela,
        /// otherwise set (or reset) and branch to labela+1; at labela reset (or set); then
        /// labela+1. labela advances by 2 so the next construct gets fresh labels.
        /// </summary>
        static public void plc_out(sbyte neg)
        {
	        jmp_plcz(PxArmCod32Net.labela);
	        // Saved after the test but before the first arm, because the branch to labela arrives
	        // with r6 as it is now, not as the first arm leaves it.
	        int val=opt_r6;

	        if (neg !=0)
	            Cp.res_bit();
	        else
	            Cp.set_bit();
	        branch_short_label(C_BAL, PxArmCod32Net.labela+1);
	        plc_label(PxArmCod32Net.labela);
	        // Puts back the value r6 has when the beq lands here.
	        opt_r6 = val;
	        if (neg !=0)
	            Cp.set_bit();
	        else
	            Cp.res_bit();
	        plc_label(PxArmCod32Net.labela+1);
	        PxArmCod32Net.labela += 2;
        }
        /// <summary>
        /// Loads the old byte of var into r0, stores r2 as the new state, then computes r2 = r2 AND
        /// NOT old, so r2 is 1 only where the old value was 0 and the new one is 1. Example: old 0,
        /// new 1 gives 1; old 1, new 1 gives 0.
        /// </summary>
        static public void plc_up(int var)
        {
	        ldb_d0_mem(var);
	        ldb_mem_d2(var);
	        not_d0();
            and_plc();
        }
        /// <summary>
        /// Same store, but r2 becomes NOT new AND old, 1 only where the old value was 1 and the new
        /// one is 0; the inversion comes after the store, so var receives the uninverted state.
        /// </summary>
        static public void plc_dn(int var)
        {
	        ldb_d0_mem(var);
	        ldb_mem_d2(var);
	        not_plc();
            and_plc();
        }
        /// <summary>
        /// Copies D7 into D1 through the asm_code path with D/A register names.
        /// </summary>
        static public void ld_d1_plc()
        {
	        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   MOVE.L D7,D1\t\t;");
	        PxArmCod32Net.asm_code(C_MOV_D7_D1);
        }
        /// <summary>
        /// Builds a countdown on var with three labels: the count lives at var+2 (16-bit, b16
        /// nonzero) or var+4 (32-bit), and the value at var is what gets copied into it. A nonzero
        /// count is decremented, stored, followed by set_plc and a jump to labela+2. A zero count
        /// goes to labela, where a clear r2 bit 0 skips to labela+1 and a set one first copies var
        /// into the count; labela+1 runs clear_plc. labela advances by 3.
        /// </summary>
        static public void plc_tp(int var, sbyte b16)
        {
	        if (b16 !=0)
		        ldw_d0_mem(var+2);
	        else
		        ld_d0_mem(var+4);
	        test_d0();

	        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   BEQ.B LA{0:D4}\t\t;",PxArmCod32Net.labela); 
	        PxArmCod32Net.asm_code(C_BEQB);
	        BuilderUtils.fprintf(PxArmCod32Net.jp, "{0} BR8 LA{1:D4}\r\n",PxArmCod32Net.pc,PxArmCod32Net.labela);

	        dec_d0();

            if (b16 != 0)
                ldw_mem_d0(var + 2);
            else
                ld_mem_d0(var + 4);

            set_plc();
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   BRA.B LA{0:D4}\t\t;",PxArmCod32Net.labela+2); 
	        PxArmCod32Net.asm_code(C_BRAB);
	        BuilderUtils.fprintf(PxArmCod32Net.jp, "{0} BR8 LA{1:D4}\r\n",PxArmCod32Net.pc,PxArmCod32Net.labela+2);
	        plc_label(PxArmCod32Net.labela);
	        jmp_plcz(PxArmCod32Net.labela+1);
	        if (b16 != 0)
	        {
		        ldw_d0_mem(var);
		        ldw_mem_d0(var+2);
	        }
	        else
	        {
		        ld_d0_mem(var);
		        ld_mem_d0(var+4);
            }
	        plc_label(PxArmCod32Net.labela+1);
            clear_plc();
            plc_label(PxArmCod32Net.labela+2);
            PxArmCod32Net.labela += 3;
        }
        /// <summary>
        /// Two labels: when r2's bit 0 is set, the value at var is copied into the count at var+2
        /// or var+4 and control skips to labela+1. When it is clear, a nonzero count is
        /// decremented, stored and followed by set_plc, and a zero count jumps straight to
        /// labela+1. labela advances by 2.
        /// </summary>
        static public void plc_toff(int var, sbyte b16)
        {
            jmp_plcz(PxArmCod32Net.labela);
            if (b16 != 0)
            {
                ldw_d0_mem(var);
                ldw_mem_d0(var + 2);
            }
            else
            {
                ld_d0_mem(var);
                ld_mem_d0(var + 4);
            }

	        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   BRA.B LA{0:D4}\t\t;",PxArmCod32Net.labela+1);
            PxArmCod32Net.asm_code(C_BRAB);
            BuilderUtils.fprintf(PxArmCod32Net.jp, "{0} BR8 LA{1:D4}\r\n",PxArmCod32Net.pc,PxArmCod32Net.labela+1);

            plc_label(PxArmCod32Net.labela);

            if (b16 != 0)
                ldw_d0_mem(var + 2);
            else
                ld_d0_mem(var + 4);

	        test_d0();

	        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   BEQ.B LA{0:D4}\t\t;",PxArmCod32Net.labela+1); 
	        PxArmCod32Net.asm_code(C_BEQB);
	        BuilderUtils.fprintf(PxArmCod32Net.jp, "{0} BR8 LA{1:D4}\r\n",PxArmCod32Net.pc,PxArmCod32Net.labela+1);
	        
            dec_d0();

            if (b16 != 0)
                ldw_mem_d0(var + 2);
            else
                ld_mem_d0(var + 4);

	        set_plc();

	        plc_label(PxArmCod32Net.labela+1);
	        PxArmCod32Net.labela += 2;
        }
        /// <summary>
        /// Adding 1 to C_MOVQ_K_D7 gives the #1 shown in the listing, setting D7 to 1.
        /// </summary>
        static public void set_plc()
        {
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   MOVEQ.L #1,D7\t\t;");
            PxArmCod32Net.asm_code(C_MOVQ_K_D7+1);
        }
        /// <summary>
        /// Two labels: when r2's bit 0 is clear, the value at var is copied into the count at var+2
        /// or var+4. When it is set, a zero count leaves everything as is, and a nonzero one is
        /// decremented, stored and followed by clear_plc. Both paths meet at labela+1 and labela
        /// advances by 2.
        /// </summary>
        static public void plc_ton(int var, sbyte b16)
        {
	        jmp_plcz(PxArmCod32Net.labela);
	        // Saved before the count is loaded, since the path to labela starts at the branch just
	        // emitted, with r6 as it is here.
	        int val=opt_r6;
            if (b16 != 0)
            {
                ldw_d0_mem(var + 2);
            }
            else
            {
                ld_d0_mem(var + 4);
            }

	        test_d0();
	        branch_short_label(C_BEQ, PxArmCod32Net.labela+1);
	        dec_d0();
            if (b16 != 0)
                ldw_mem_d0(var + 2);
            else
                ld_mem_d0(var + 4);

	        clear_plc();

            branch_short_label(C_BAL, PxArmCod32Net.labela + 1);

            plc_label(PxArmCod32Net.labela);
            opt_r6 = val;
            if (b16 != 0)
            {
                ldw_d0_mem(var);
                ldw_mem_d0(var + 2);
            }
            else
            {
                ld_d0_mem(var);
                ld_mem_d0(var + 4);
            }

            plc_label(PxArmCod32Net.labela + 1);
            PxArmCod32Net.labela += 2;
        }
        /// <summary>
        /// Clears D7, the opposite of set_plc.
        /// </summary>
        static public void clear_plc()
        {
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   CLR.L D7\t\t;");
            PxArmCod32Net.asm_code( C_CLR_D7);
        }
        /// <summary>
        /// With r2's bit 0 set, sets the target bit (stato nonzero) or resets it through Cp; with
        /// the bit clear both are skipped. One label is used and labela advances by 1.
        /// </summary>
        static public void plc_set(sbyte stato)
        {
	        jmp_plcz(PxArmCod32Net.labela);
	        if (stato!=0)
	            Cp.set_bit();
	        else
	            Cp.res_bit();
	        plc_label(PxArmCod32Net.labela);
	        PxArmCod32Net.labela++;
        }

        /// <summary>
        /// Pushes r2 itself and does not consult flag_push, so any pending value stays pending.
        /// </summary>
        static public void push_plc()
        {
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   push {r2}\t\t\t;");
            PxArmCod32Net.asm_code_(C_PUSH_R2);
        }

        /// <summary>
        /// Inverts every bit of r2, including bit 0 that jmp_plcz tests.
        /// </summary>
        static public void not_plc()
        {
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   mvns r2,r2\t\t\t;");
            PxArmCod32Net.asm_code_(C_NOT_R2);
        }

        /// <summary>
        /// r2 &amp;= r0 with flags set; plc_up and plc_dn combine old and new states with it.
        /// </summary>
        static public void and_plc()
        {
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ands r2,r0\t\t\t;");
            PxArmCod32Net.asm_code_(C_ANDS_R2_R0);
        }
        /// <summary>
        /// r2 |= r0 with flags set.
        /// </summary>
        static public void or_plc()
        {
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   orrs r2,r0\t\t\t;");
            PxArmCod32Net.asm_code_(C_ORRS_R2_R0);
        }
        /// <summary>
        /// Materialises the pending value described by flag_push and Cp.push_v1/push_v2 on the
        /// machine stack, then runs any conversion requested in flag_cv. Kinds 1-5 load a word,
        /// sign-extended halfword, halfword, sign-extended byte or byte from memory; 6 is a
        /// constant, 7 and 11 are r0, 8-10 are r0 still needing a 16-bit mask, halfword sign
        /// extension or 8-bit mask; 12 is an address, 13 is D1, and 21-23 are two-word values. Kind
        /// 0 emits nothing.
        /// </summary>
        static public void scrivi_push()
        {
            // Repeats because a conversion sets a new pending kind. Example: kind 1 with flag_cv 1
            // pushes the word, cv_ltof1 converts it and sets kind 22, and the second pass pushes
            // D1 and r0, leaving flag_push 0 and ending the loop.
            do
            {
                switch (PxArmCod32Net.flag_push)
                {
                    case 1:      /*  Variabile */
                       push_v(Cp.push_v1);
                       break;
                    case 2:      /*  Variabile W */
                        pushwe_v(Cp.push_v1);
                       break;
                    case 3:        /*  Variabile W */
                        pushw_v(Cp.push_v1);
                        break;
                    case 4:        /*  Variabile B */
                        pushbe_v(Cp.push_v1);
                        break;
                    case 5:      /*  Variabile B*/
                        pushb_v(Cp.push_v1);
                        break;

                    case 6:
                        push_k(Cp.push_v1);
                        break;

                    case 7:
                        push_r0();
                        break;
                    case 8:
                        andi_d0(0x0000FFFF);
                        push_r0();
                        break;
                    case 9:
                        extw_d0();
                        push_r0();
                        break;
                    case 10:
                        andi_d0(0x00FF);
                        push_r0();
                        break;
                    case 11:
                        push_r0();
                        break;
                    case 12:
                        push_ad(Cp.push_v1);
                        break;
                    case 13:
                        push_d1();
                        break;

                    // Two-word kinds push the second word first, so the word named by push_v1, r0,
                    // or the word at push_v1 ends on top; opt_pop_f0 reads them back in that
                    // order, r0 from the top.
                    case 21:
                        push_k(Cp.push_v2);
                        push_k(Cp.push_v1);
                        break;
                    case 22:
                        push_d1();
                        push_r0();
                        break;
                    case 23:
                        push_v(Cp.push_v1 + 4);
                        push_v(Cp.push_v1);
                        break;
                }
                // Cleared before the conversion checks so that a conversion can set a new kind for
                // the next pass to push.
                PxArmCod32Net.flag_push = 0;
                if (PxArmCod32Net.flag_cv == 1)
                    cv_ltof1();
                if (PxArmCod32Net.flag_cv == 2)
                    cv_ftol1();
            }
            while (PxArmCod32Net.flag_push != 0);     /* ATTENZIONE */
        }

        /// <summary>
        /// Pushes the word at ad by way of r0, which is overwritten.
        /// </summary>
        static private void push_v(int ad)
        {
            ld_d0_mem(ad);
            push_r0();
        }
        /// <summary>
        /// Emits JSR.L with the 32-bit routine address ad; label only feeds the listing. The pushed
        /// arguments stay on the stack until the emitting method calls add_sp.
        /// </summary>
        static private void call_lib(string label, int ad)
        {
	        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   JSR.L {0}\t\t;",label);
	        PxArmCod32Net.asm_code(C_JSRL);
	        PxArmCod32Net.asm_32(ad);
        }


        /// <summary>
        /// Loads the halfword at ad into r0 and sign-extends it with sxth; frame addresses go
        /// through asm_ldrh_r4, others set r6 and read [r6,#0]. Example: START_VSTACK - 6 gives
        /// ldrh r0,[r4,#-6].
        /// </summary>
        static private void ldwe_d0_mem(int ad)
        {

	        if (ad>START_VSTACK_CMP)
            {
		        ad-=START_VSTACK;
                asm_ldrh_r4(0, ad);
            }
	        else
            {
		        asm_movi_r6(ad);
		        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ldrh r0,[r6,#0]\t\t;");
		        PxArmCod32Net.asm_code_(C_LDRH_R0_R6);
	        }
	        extw_d0();
        }


        /// <summary>
        /// Same halfword load without extension, leaving it zero-extended in r0.
        /// </summary>
        static public void ldw_d0_mem(int ad)
        {
	        if (ad>START_VSTACK_CMP)
            {
		        ad-=START_VSTACK;
		        asm_ldrh_r4(0, ad);
            }
	        else
            {
		        asm_movi_r6(ad);
		        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ldrh r0,[r6,#0]\t\t;");
		        PxArmCod32Net.asm_code_(C_LDRH_R0_R6);
	        }
        }

        /// <summary>
        /// Byte load into r0, sign-extended with sxtb.
        /// </summary>
        static private void ldbe_d0_mem(int ad)
        {
	        if (ad>START_VSTACK_CMP)
            {
		        ad-=START_VSTACK;
		        asm_ldrb_r4(0, ad);
            }
	        else
            {
		        asm_movi_r6(ad);
		        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ldrb r0,[r6,#0]\t\t;");
		        PxArmCod32Net.asm_code_(C_LDRB_R0_R6);
	        }
	        extb_d0();
        }

        /// <summary>
        /// Byte load into r0, zero-extended; push_bit, push_bitn, plc_up and plc_dn read with it.
        /// </summary>
        static public void ldb_d0_mem(int ad)
        {
	        if (ad>START_VSTACK_CMP)
            {
		        ad-=START_VSTACK;
		        asm_ldrb_r4(0, ad);
            }
	        else
            {
		        asm_movi_r6(ad);
		        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ldrb r0,[r6,#0]\t\t;");
		        PxArmCod32Net.asm_code_(C_LDRB_R0_R6);
	        }
        }

        static public void clear_d0()
        {
	        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   CLR.L D0\t\t;");
	        PxArmCod32Net.asm_code(C_CLR_D0);
        }

        static private void extw_d0()
        {
	        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   sxth r0,r0\t\t\t;");
	        PxArmCod32Net.asm_code_(C_SXTH_R0);
        }

        static private void extb_d0()
        {
	        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   sxtb r0,r0\t\t\t;");
	        PxArmCod32Net.asm_code_(C_SXTB_R0);
        }

        static private void push_r0()
        {
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   push {r0}\t\t\t;");
            PxArmCod32Net.asm_code_(C_PUSH_R0);
        }

        static private void pushwe_v(int ad)
        {
            ldwe_d0_mem(ad);
            push_r0();
        }
        static private void pushw_v(int ad)
        {
            ldw_d0_mem(ad);
            push_r0();
        }
        /// <summary>
        /// Produces bit b (0-31) of the value at ad in r0 as 0 or 1 by reading only the byte that
        /// holds it, byte ad + b/8, with bit 0 in the byte at ad. Example: b 13 reads ad+1 and
        /// shifts right by 5. The result is left pending as kind 7 instead of being pushed.
        /// </summary>
        static public void push_bit(int ad, sbyte b)
        {
            if (b < 8)
                ldb_d0_mem(ad);
            else if (b < 16)
            {
                ldb_d0_mem(ad + 1);
                b -= 8;
            }
            else if (b < 24)
            {
                ldb_d0_mem(ad + 2);
                b -= 16;
            }
            else
            {
                ldb_d0_mem(ad + 3);
                b -= 24;
            }
            // b is now 0-7, inside shiftr_reg's limit of 8; a 0 shift emits nothing.
            shiftr_reg(0, (byte)b);
            // Clearing bits 1 through 31 keeps only the extracted bit.
            clear_bits(1, 31);
            PxArmCod32Net.flag_push = 7;     /* during force con altri argomenti */
        }

        /// <summary>
        /// Like push_bit, but r0 is inverted after the shift and before bits 1-31 are cleared, so
        /// the result is 1 when the bit is 0.
        /// </summary>
        static public void push_bitn(int ad, sbyte b)
        {
            if (b < 8)
                ldb_d0_mem(ad);
            else if (b < 16)
            {
                ldb_d0_mem(ad + 1);
                b -= 8;
            }
            else if (b < 24)
            {
                ldb_d0_mem(ad + 2);
                b -= 16;
            }
            else
            {
                ldb_d0_mem(ad + 3);
                b -= 24;
            }
            shiftr_reg(0, (byte)b);
            not_d0();
            clear_bits(1, 31);
            PxArmCod32Net.flag_push = 7;
        }
        /// <summary>
        /// Moves the index into r2, the index register of the [r1,r2] and [r6,r2] forms used by the
        /// *_punt and *_vet helpers.
        /// </summary>
        static public void ld_punt(int sh)              /* non scrivere push in caso di cast prima di punt */
        {
            opt_pop_d2();
        }

        /// <summary>
        /// Moves the pending value into r2 without a push and pop: kind 0 pops the stack, kinds 1-6
        /// load from memory or a constant, kinds 7 and 11 copy r0, and kinds that still need a mask
        /// or extension or are two words report an error.
        /// </summary>
        static private void opt_pop_d2()
        {
            // A pending conversion has to run on the stack, so scrivi_push pushes and converts;
            // flag_push is 0 afterwards and the switch pops the converted value.
            if (PxArmCod32Net.flag_cv != 0)
                scrivi_push();
            switch (PxArmCod32Net.flag_push)
            {
                case 0: pop_d2(); break;
                case 1: ld_d2_mem(Cp.push_v1); break;
                case 2: ldwe_d2_mem(Cp.push_v1); break;
                case 3: ldw_d2_mem(Cp.push_v1); break;
                case 4: ldbe_d2_mem(Cp.push_v1); break;
                case 5: ldb_d2_mem(Cp.push_v1); break;
                case 6: ld_d2_k(Cp.push_v1); break;
                case 7: ld_d2_d0(); break;
                case 8:
                case 9:
                case 10:
                case 12:
                case 21:
                case 22:
                case 23:
                    BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: opt_pop_d2 {0};",PxArmCod32Net.flag_push);
                    BuilderUtils.fprintf(PxArmCod32Net.ferr, "\r\n**** ERRORE: opt_pop_d2 {0};",PxArmCod32Net.flag_push);
                    PxArmCod32Net.cerr++;
                    break;
                case 11: ld_d2_d0(); break;
            }
            PxArmCod32Net.flag_push = 0;
        }

        /// <summary>
        /// Stores a two-word value: opt_pop_f0 brings the pair into r0 and D1, and ld_mem_f0 writes
        /// r0 at ad and D1 at ad+4.
        /// </summary>
        static public void pop_vf(int ad)
        {
            opt_pop_f0();
            ld_mem_f0(ad);
        }
        static public void pop_v(int ad)
        {
            opt_pop_d0(0);	/*           pop + ld   */
            ld_mem_d0(ad);
        }

        /// <summary>
        /// Stores the value as a byte at ad. Since strb keeps only the low 8 bits, signed and
        /// unsigned loads are interchangeable here (kinds 2 and 3 share ldw_d0_mem, 4 and 5 share
        /// ldb_d0_mem), and kinds 7-11 need no mask because r0 already holds the value. Two-word
        /// kinds and kinds 12 and 13 report an error.
        /// </summary>
        static public void popb_v(int ad)
        {
            if (PxArmCod32Net.flag_cv != 0)
                scrivi_push();
            switch (PxArmCod32Net.flag_push)
            {
                case 0: pop_d0(); break;
                case 1: ld_d0_mem(Cp.push_v1); break;
                case 2: ldw_d0_mem(Cp.push_v1); break;
                case 3: ldw_d0_mem(Cp.push_v1); break;
                case 4: ldb_d0_mem(Cp.push_v1); break;
                case 5: ldb_d0_mem(Cp.push_v1); break;
                case 6: ld_d0_k(Cp.push_v1); break;
                case 12:
                case 13:
                case 21:
                case 22:
                case 23:
                    BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: popb_v {0};",PxArmCod32Net.flag_push);
                    BuilderUtils.fprintf(PxArmCod32Net.ferr, "\r\n**** ERRORE: popb_v {0};",PxArmCod32Net.flag_push);
                    PxArmCod32Net.cerr++;
                    break;
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                    break;
            }
            ldb_mem_d0(ad);
            PxArmCod32Net.flag_push = 0;
        }

        /// <summary>
        /// Stores the low byte of r0 at ad, through r4 for frame addresses and through r6
        /// otherwise.
        /// </summary>
        static public void ldb_mem_d0(int ad)
        {
	        if (ad>START_VSTACK_CMP)
            {
	            ad-=START_VSTACK;
	            asm_strb_r4(0, ad);
            }
	        else
            {
		        asm_movi_r6(ad);
		        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   strb r0,[r6,#0]\t\t;");
		        PxArmCod32Net.asm_code_(C_STRB_R0_R6);
	        }
        }

        /// <summary>
        /// Stores the low byte of r2 at ad; plc_up and plc_dn save the new state with it.
        /// </summary>
        static public void ldb_mem_d2(int ad)
        {
	        if (ad>START_VSTACK_CMP)
            {
		        ad-=START_VSTACK;
		        asm_strb_r4(2, ad);
            }
	        else
            {
		        asm_movi_r6(ad);
		        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   strb r2,[r6,#0]\t\t;");
		        PxArmCod32Net.asm_code_(C_STRB_R2_R6);
	        }
        }
        
        /// <summary>
        /// Emits the listed PEA A7@(4-nb), pushes nb, then bits 8-15, bits 16-31 and bits 0-7 of
        /// ad, calls CALL_pxco_sdodl and drops 24 bytes. Example: ad 0x123456 pushes 0x34, 0x12 and
        /// 0x56. Each push goes through r0, which ends overwritten.
        /// </summary>
        static public void pop_can(int nb, int ad)
        {
	        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   PEA A7@({0})\t\t;",4-nb);
	        PxArmCod32Net.asm_code(C_PUSH_AD_A7);
	        PxArmCod32Net.asm_16(4-nb);
	        push_k(nb);
	        push_k((ad>> 8) & 0xFF);
	        push_k((ad>>16) & 0xFFFF);
	        push_k((ad)     & 0xFF);
	        call_lib("CALL_pxco_sdodl",CALL_pxco_sdodl);
	        add_sp(24); 
        }
        /// <summary>
        /// Stores the value as a byte in element r2 of the array at ad; r2 has to hold the index
        /// before the call.
        /// </summary>
        static public void popb_vet(int ad)
        {
	        opt_pop_d0(0);
	        ldb_vet_d0(ad);
	        PxArmCod32Net.flag_push = 0;
        }


        /// <summary>
        /// Stores r0's low byte at ad + r2 with r6 set to ad; arrays in the frame range report an
        /// error and emit nothing.
        /// </summary>
        static public void ldb_vet_d0(int ad)
        {
	        if (ad>START_VSTACK_CMP)
	        {
		        ad-=START_VSTACK;
		        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: ldb_vet_d0 VSTACK;");
		        BuilderUtils.fprintf(PxArmCod32Net.ferr, "\r\n**** ERRORE: ldb_vet_d0 VSTACK;");
		        PxArmCod32Net.cerr++;
            }
	        else
            {
		        asm_movi_r6(ad);
		        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   strb r0,[r6,r2]\t\t;");
		        PxArmCod32Net.asm_code_(C_STRB_R0_R6_R2);
	        }
        }

        /// <summary>
        /// Halfword load into r1, sign-extended with sxth r1,r1.
        /// </summary>
        static private void ldwe_d1_mem(int ad)
        {

	        if (ad>START_VSTACK_CMP)
            {
		        ad-=START_VSTACK;
                asm_ldrh_r4(1, ad);
            }
	        else
            {
		        asm_movi_r6(ad);
		        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ldrh r1,[r6,#0]\t\t;");
		        PxArmCod32Net.asm_code_(C_LDRH_R1_R6);
	        }
	        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   sxth r1,r1\t\t\t;");
	        PxArmCod32Net.asm_code_(C_SXTH_R1);
        }

        /// <summary>
        /// Halfword load into r1, zero-extended.
        /// </summary>
        static private void ldw_d1_mem(int ad)
        {
	        if (ad>START_VSTACK_CMP)
            {
		        ad -= START_VSTACK;
		        asm_ldrh_r4(1, ad);
            }
	        else
            {
		        asm_movi_r6(ad);
		        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ldrh r1,[r6,#0]\t\t;");
		        PxArmCod32Net.asm_code_(C_LDRH_R1_R6);
	        }
        }

        /// <summary>
        /// Byte load into r1, sign-extended with sxtb r1,r1.
        /// </summary>
        static private void ldbe_d1_mem(int ad)
        {
	        if (ad>START_VSTACK_CMP)
            {
		        ad-=START_VSTACK;
		        asm_ldrb_r4(1, ad);
            }
	        else
            {
		        asm_movi_r6(ad);
		        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ldrb r1,[r6,#0]\t\t;");
		        PxArmCod32Net.asm_code_(C_LDRB_R1_R6);
	        }
	        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   sxtb r1,r1\t\t\t;");
	        PxArmCod32Net.asm_code_(C_SXTB_R1);
        }

        /// <summary>
        /// Byte load into r1, zero-extended.
        /// </summary>
        static private void ldb_d1_mem(int ad)
        {
	        if (ad>START_VSTACK_CMP)
            {
		        ad -= START_VSTACK;
		        asm_ldrb_r4(1, ad);

	        }
	        else
            {
		        asm_movi_r6(ad);
		        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ldrb r1,[r6,#0]\t\t;");
		        PxArmCod32Net.asm_code_(C_LDRB_R1_R6);
	        }
        }

        static private void ld_d1_d0()
        {
	        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   mov r1,r0\t\t\t;");
	        PxArmCod32Net.asm_code_(C_MOV_R1_R0);
        }
        /// <summary>
        /// Same mapping as opt_pop_d2 but into r1; sub, shifts and cmp_stack use it for the right
        /// operand so the left one can then be popped into r0.
        /// </summary>
        private static void opt_pop_d1()
        {
            if (PxArmCod32Net.flag_cv != 0)
                scrivi_push();
            switch (PxArmCod32Net.flag_push)
            {
                case 0: pop_d1(); break;
                case 1: ld_d1_mem(Cp.push_v1); break;
                case 2: ldwe_d1_mem(Cp.push_v1); break;
                case 3: ldw_d1_mem(Cp.push_v1); break;
                case 4: ldbe_d1_mem(Cp.push_v1); break;
                case 5: ldb_d1_mem(Cp.push_v1); break;
                case 6: ld_d1_k(Cp.push_v1); break;
                case 7: ld_d1_d0(); break;
                case 8:
                case 9:
                case 10:
                case 12:
                case 21:
                case 22:
                case 23:
                    BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: opt_pop_d1 {0};",PxArmCod32Net.flag_push);
                    BuilderUtils.fprintf(PxArmCod32Net.ferr, "\r\n**** ERRORE: opt_pop_d1 {0};",PxArmCod32Net.flag_push);
                    PxArmCod32Net.cerr++;
                    break;
                case 11: ld_d1_d0(); break;
            }
            PxArmCod32Net.flag_push = 0;
        }

        /// <summary>
        /// Negates the pending or top value in r0 and leaves the result pending as kind 7.
        /// </summary>
        public static void neg()
        {
	        opt_pop_d0(0);
	        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   neg r0,r0\t\t\t;");
	        PxArmCod32Net.asm_code_(C_NEG_R0);
	        PxArmCod32Net.flag_push = 7;
        }
        /// <summary>
        /// Pattern shared by and, or, xor, add and mul: the right operand (pending or top) goes to
        /// r0, the left one is popped into r1, and the result stays pending in r0 as kind 7 instead
        /// of being pushed; operand order does not matter for these operations.
        /// </summary>
        static public void and()
        {
	        opt_pop_d0(0);
	        pop_d1();
	        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ands r0,r1\t\t;");
	        PxArmCod32Net.asm_code_(C_ANDS_R0_R1);
	        PxArmCod32Net.flag_push = 7;
        }

        static public void or()
        {
	        opt_pop_d0(0);
	        pop_d1();
	        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   orrs r0,r1\t\t\t;");
	        PxArmCod32Net.asm_code_(C_ORRS_R0_R1);
	        PxArmCod32Net.flag_push = 7;
        }

        static public void xor()
        {
	        opt_pop_d0(0);
	        pop_d1();
	        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   eors r0,r1\t\t\t;");
	        PxArmCod32Net.asm_code_(C_EORS_R0_R1);
	        PxArmCod32Net.flag_push = 7;
        }

        static public void not_d0()
        {
	        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   mvns r0,r0\t\t\t;");
	        PxArmCod32Net.asm_code_(C_NOT_R0);
        }
        static public void not()
        {
	        opt_pop_d0(0);
	        not_d0();
	        PxArmCod32Net.flag_push = 7;
        }
        /// <summary>
        /// The shift count (right operand) goes to r1 and the left operand is popped into r0, so
        /// the result is left shifted right logically by right; shiftl, sub and cmp_stack use the
        /// same order.
        /// </summary>
        static public void shiftr()
        {
	        opt_pop_d1();
	        pop_d0();
	        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   lsrs r0,r0,r1\t\t;");
	        PxArmCod32Net.asm_code_(C_LSR);
	        PxArmCod32Net.flag_push = 7;
        }
        static public void shiftl()
        {
	        opt_pop_d1();
	        pop_d0();
    		BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   lsls r0,r0,r1\t\t;");
	        PxArmCod32Net.asm_code_(C_LSL);
	        PxArmCod32Net.flag_push = 7;
        }
        static public void add()
        {
	        opt_pop_d0(0);
	        pop_d1();
	        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   adds r0,r0,r1\t\t;");
	        PxArmCod32Net.asm_code_(C_ADD);
	        PxArmCod32Net.flag_push = 7;
        }
        /// <summary>
        /// Example: for a - b with b pending, r1 gets b, r0 gets a from the stack, and r0 = a - b.
        /// </summary>
        static public void sub()
        {
	        opt_pop_d1();
	        pop_d0();
	        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   subs r0,r0,r1\t\t;");
	        PxArmCod32Net.asm_code_(C_SUB);
	        PxArmCod32Net.flag_push = 7;
        }

        static public void mul()
        {
	        opt_pop_d0(0);
	        pop_d1();
	        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   muls r0,r1\t\t\t;");
	        PxArmCod32Net.asm_code_(C_MUL);
	        PxArmCod32Net.flag_push = 7;
        }

        /// <summary>
        /// Unlike sub, the right operand goes to r0 and the left is popped into r1, so the listed
        /// sdiv r0,r1,r0 computes left / right. Example: 7 / 2 leaves r1 7, r0 2 and a result of 3,
        /// truncated toward zero.
        /// </summary>
        static public void div()
        {
	        opt_pop_d0(0);
	        pop_d1();
	        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   sdiv r0,r1,r0\t\t;");
	        PxArmCod32Net.asm_code_(C_DIV_0);
	        PxArmCod32Net.asm_16_(C_DIV_1);
	        PxArmCod32Net.flag_push = 7;
        }
        /// <summary>
        /// Two-operand runtime call: the pending value is flushed so both operands are on the
        /// stack, CALL_FADD runs, the 16 bytes of operands are dropped and the result is marked as
        /// a pair in r0 and D1 (kind 22). subf, mulf and divf have the same shape.
        /// </summary>
        static public void addf()
        {
	        scrivi_push();
	        call_lib("CALL_FADD",CALL_FADD);
	        add_sp(16);
	        PxArmCod32Net.flag_push = 22;
        }
        static public void subf()
        {
	        scrivi_push();
	        call_lib("CALL_FSUB",CALL_FSUB);
	        add_sp(16);
	        PxArmCod32Net.flag_push = 22;
        }

        static public void mulf()
        {
	        scrivi_push();
	        call_lib("CALL_FMUL",CALL_FMUL);
	        add_sp(16);
	        PxArmCod32Net.flag_push = 22;
        }

        static public void divf()
        {
	        scrivi_push();
	        call_lib("CALL_FDIV",CALL_FDIV);
	        add_sp(16);
	        PxArmCod32Net.flag_push = 22;
        }

        /// <summary>
        /// One-operand runtime call that drops the 8 bytes of its operand; f_sin through f_atan
        /// follow the same shape with their own routines.
        /// </summary>
        static public void f_sqr()
        {
	        scrivi_push();
	        call_lib("CALL_FSQR",CALL_FSQR);
	        add_sp(8);
	        PxArmCod32Net.flag_push = 22;
        }
        static public void f_sin()
        {
	        scrivi_push();
	        call_lib("CALL_FSIN",CALL_FSIN);
	        add_sp(8);
	        PxArmCod32Net.flag_push = 22;
        }
        static public void f_cos()
        {
	        scrivi_push();
	        call_lib("CALL_FCOS",CALL_FCOS);
	        add_sp(8);
	        PxArmCod32Net.flag_push = 22;
        }
        static public void f_tan()
        {
	        scrivi_push();
	        call_lib("CALL_FTAN",CALL_FTAN);
	        add_sp(8);
	        PxArmCod32Net.flag_push = 22;
        }
        static public void f_asin()
        {
	        scrivi_push();
	        call_lib("CALL_FASIN",CALL_FASIN);
	        add_sp(8);
	        PxArmCod32Net.flag_push = 22;
        }
        static public void f_acos()
        {
	        scrivi_push();
	        call_lib("CALL_FACOS",CALL_FACOS);
	        add_sp(8);
	        PxArmCod32Net.flag_push = 22;
        }
        static public void f_atan()
        {
	        scrivi_push();
	        call_lib("CALL_FATAN",CALL_FATAN);
	        add_sp(8);
	        PxArmCod32Net.flag_push = 22;
        }

        /// <summary>
        /// Brings the pair into r0 and D1 through opt_pop_f0, toggles bit 31 of D0 with EORI and
        /// leaves the pair pending as kind 22.
        /// </summary>
        static public void negf()
        {
	        opt_pop_f0();
	        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   EORI.L #80000000H,D0\t\t;");
	        PxArmCod32Net.asm_code(C_EORI);
	        PxArmCod32Net.asm_32(unchecked((int)0x80000000));
	        PxArmCod32Net.flag_push = 22;
        }

        /// <summary>
        /// Stores a two-word value through the pointer kept at ad, which ld_a0_mem loads into A0;
        /// without idx the pair from opt_pop_f0 is written to (A0) and (A0+4).
        /// </summary>
        static public void popf_punt(int ad, sbyte idx)
        {
	        if (idx!=0)
	        {
		        scrivi_push();
		        pop_d0();
	        }
	        else
		        opt_pop_f0();
	        ld_a0_mem(ad);
	        if (idx !=0)
	        {
	            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: popf_punt;");
	            BuilderUtils.fprintf(PxArmCod32Net.ferr, "\r\n**** ERRORE: popf_punt;");
		        PxArmCod32Net.cerr++;

	            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   MOVE.L D0,A0@(0,D2*4)\t\t;");
		        PxArmCod32Net.asm_code(C_MOVL_D0_A0);
		        PxArmCod32Net.asm_16(0x2C00);
            }
	        else
	        {
	            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   MOVE.L D0,(A0)\t\t;");
		        PxArmCod32Net.asm_code(C_MOVL_D0_PA0);
	            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   MOVE.L D1,(A0+4)\t\t;");
		        PxArmCod32Net.asm_code(C_MOVL_D1_PA0D);
		        PxArmCod32Net.asm_16(0x0004);
	        }
	        PxArmCod32Net.flag_push = 0;
        }


        /// <summary>
        /// Stores a byte through the pointer kept at ad: the pointer goes into r1 and the byte to
        /// [r1], or to [r1 + r2] when idx is nonzero. With idx the pending value is pushed and
        /// popped back into r0 rather than loaded directly.
        /// </summary>
        static public void popb_punt(int ad, sbyte idx)
        {
	        if (idx!=0)
	        {
		        scrivi_push();
		        pop_d0();
	        }
	        else
		        opt_pop_d0(0);
	        ld_d1_mem(ad);
            if (idx != 0)
            {
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   strb r0,[r1,r2]\t\t;");
                PxArmCod32Net.asm_code_(C_STRB_R0_R1_R2);
            }
            else
            {
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   strb r0,[r1]\t\t\t;");
                PxArmCod32Net.asm_code_(C_STRB_R0_R1);
            }
	        PxArmCod32Net.flag_push = 0;
        }
        /// <summary>
        /// Halfword version of popb_punt; with idx the address is r1 + r2*2.
        /// </summary>
        static public void popw_punt(int ad, sbyte idx)
        {
	        if (idx!=0)
	        {
		        scrivi_push();
		        pop_d0();
	        }
	        else
	    	    opt_pop_d0(0);
	        ld_d1_mem(ad);
	        if (idx !=0)
            {
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   strh r0,[r1,r2,LSL #1]\t;");
                PxArmCod32Net.asm_code_(C_STRH_R0_R1_R2);
                PxArmCod32Net.asm_16_(C_ST_LD_SHIFT_1);
            }
            else
            {
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   strh r0,[r1]\t\t\t;");
                PxArmCod32Net.asm_code_(C_STRH_R0_R1);
            }
	        PxArmCod32Net.flag_push = 0;
        }

        /// <summary>
        /// Word version of popb_punt; with idx the address is r1 + r2*4.
        /// </summary>
        static public void pop_punt(int ad, sbyte idx)
        {
	        if (idx !=0)
	        {
		        scrivi_push();
		        pop_d0();
	        }
	        else
		        opt_pop_d0(0);
	        ld_d1_mem(ad);
	        if (idx !=0)
            {
	            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   str r0,[r1,r2,LSL #2]\t;");
		        PxArmCod32Net.asm_code_(C_STR_R0_R1_R2);
		        PxArmCod32Net.asm_16_(C_ST_LD_SHIFT_2);
            }
            else
            {
	            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   str r0,[r1]\t\t\t;");
	            PxArmCod32Net.asm_code_(C_STR_R0_R1);
                PxArmCod32Net.flag_push = 0;
            }
            PxArmCod32Net.flag_push = 0;
        }

        /// <summary>
        /// Stores the low 16 bits of the value in element r2 of the halfword array at ad.
        /// </summary>
        static public void popw_vet(int ad)
        {
            opt_pop_d0(0);
            ldw_vet_d0(ad);
            PxArmCod32Net.flag_push = 0;
        }

        /// <summary>
        /// Writes r0's low halfword at ad + r2*2 with r6 set to ad; frame-range arrays report an
        /// error and emit nothing.
        /// </summary>
        static public void ldw_vet_d0(int ad)
        {
	        if (ad>START_VSTACK_CMP)
	        {
		        ad-=START_VSTACK;
		        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: ldw_vet_d0 VSTACK;");
		        BuilderUtils.fprintf(PxArmCod32Net.ferr, "\r\n**** ERRORE: ldw_vet_d0 VSTACK;");
		        PxArmCod32Net.cerr++;
            }
	        else
	        {
		        asm_movi_r6(ad);
		        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   strh r0,[r6,r2,LSL #1]\t;");
		        PxArmCod32Net.asm_code_(C_STRH_R0_R6_R2);
		        PxArmCod32Net.asm_16_(C_ST_LD_SHIFT_1);
	        }
        }

        /// <summary>
        /// Stores the value as a word in element r2 of the array at ad.
        /// </summary>
        static public void pop_vet(int ad)
        {
	        opt_pop_d0(0);
	        ld_vet_d0(ad);
	        PxArmCod32Net.flag_push = 0;
        }

        /// <summary>
        /// Writes r0 at ad + r2*4 with r6 set to ad; frame-range arrays report an error and emit
        /// nothing.
        /// </summary>
        static public void ld_vet_d0(int ad)
        {
	        if (ad>START_VSTACK_CMP)
	        {
		        ad-=START_VSTACK;
		        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: ld_vet_d0 VSTACK;");
		        BuilderUtils.fprintf(PxArmCod32Net.ferr, "\r\n**** ERRORE: ld_vet_d0 VSTACK;");
		        PxArmCod32Net.cerr++;
            }
	        else
	        {
		        asm_movi_r6(ad);
		        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   str r0,[r6,r2,LSL #2]\t;");
		        PxArmCod32Net.asm_code_(C_STR_R0_R6_R2);
		        PxArmCod32Net.asm_16_(C_ST_LD_SHIFT_2);

	        }
        }

        /// <summary>
        /// Stores a flushed two-word value into element r2 of the 8-byte array at ad. D2 is doubled
        /// first so the scaled address (0,D2*4) lands on index*8: index 3 gives D2 6 and offset 24.
        /// The first word popped goes to offset 0 and the second to offset 4.
        /// </summary>
        static public void popf_vet(int ad)
        {
	        scrivi_push();
            if (ad > START_VSTACK_CMP)
            {
                ad -= START_VSTACK;
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: popf_vet VSTACK;");
                BuilderUtils.fprintf(PxArmCod32Net.ferr, "\r\n**** ERRORE: popf_vet VSTACK;");
                PxArmCod32Net.cerr++;
            }
            else
            {
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   LEA #0{0:X}H,A0\t\t;",ad);
                PxArmCod32Net.asm_code(C_LEA_A0);
		        PxArmCod32Net.asm_32(ad);
		        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   LSL.L #1,D2\t\t;");
		        PxArmCod32Net.asm_code(C_LSL_D2_1);
		        pop_d0();
		        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   MOVE.L D0,A0@(0,D2*4)\t\t;");
		        PxArmCod32Net.asm_code(C_MOVL_D0_A0);
		        PxArmCod32Net.asm_16(0x2C00);
		        pop_d0();
		        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   MOVE.L D0,A0@(4,D2*4)\t\t;");
		        PxArmCod32Net.asm_code(C_MOVL_D0_A0);
		        PxArmCod32Net.asm_16(0x2C04);
	        }
	        PxArmCod32Net.flag_push = 0;
        }

        /// <summary>
        /// Stores the value as a halfword. strh keeps the low 16 bits, so kinds 2 and 3 share
        /// ldw_d0_mem and kinds 8 and 9 need nothing; kind 4 still sign-extends and kind 10 masks
        /// to 8 bits, because their bits 8-15 are stored. Kinds 7-9 and 11 use r0 as it is.
        /// </summary>
        static public void popw_v(int ad)
        {
	        if (PxArmCod32Net.flag_cv != 0)
		        scrivi_push();
	        switch (PxArmCod32Net.flag_push)
            {
		        case 0: pop_d0(); break;
		        case 1: ld_d0_mem(Cp.push_v1); break;
		        case 2: ldw_d0_mem(Cp.push_v1); break;		
		        case 3: ldw_d0_mem(Cp.push_v1); break;
		        case 4: ldbe_d0_mem(Cp.push_v1); break;
		        case 5: ldb_d0_mem(Cp.push_v1); break;	
		        case 6: ld_d0_k(Cp.push_v1); break; 
		        case 10: andi_d0(0x00FF); break;
                case 12:
                case 13:
                case 21:
                case 22:
                case 23:
                    BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: popw_v {0};",PxArmCod32Net.flag_push);
                    BuilderUtils.fprintf(PxArmCod32Net.ferr,  "\r\n**** ERRORE: popw_v {0};",PxArmCod32Net.flag_push);
			        PxArmCod32Net.cerr++;
			        break;
	        }
	        ldw_mem_d0(ad);
	        PxArmCod32Net.flag_push = 0;
        }

        /// <summary>
        /// Stores the low 16 bits of r0 at ad, through r4 or r6 as for the other stores.
        /// </summary>
        static public void ldw_mem_d0(int ad)
        {
	        if (ad>START_VSTACK_CMP)
	        {
		        ad-=START_VSTACK;
		        asm_strh_r4(0, ad);
            }
	        else
	        {
		        asm_movi_r6(ad);
		        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   strh r0,[r6,#0]\t\t;");
		        PxArmCod32Net.asm_code_(C_STRH_R0_R6);
	        }
        }


        /// <summary>
        /// Brings the pending value, or the stack top, into r0 and clears flag_push: memory and
        /// constant kinds load directly, kinds 8-10 apply their pending mask or extension in place,
        /// kind 12 loads an address through ld_d0_k (frame addresses become r4 plus offset) and
        /// kind 13 uses ld_d0_d1. With cmp nonzero a cmp r0,#0 is also emitted for kinds 0-7 and 11
        /// so a following conditional branch can test the value.
        /// </summary>
        private static void opt_pop_d0(sbyte cmp)
        {
            if (PxArmCod32Net.flag_cv != 0)
                scrivi_push();
            switch (PxArmCod32Net.flag_push)
            {
                case 0: pop_d0(); break;
                case 1: ld_d0_mem(Cp.push_v1); break;
                case 2: ldwe_d0_mem(Cp.push_v1); break;
                case 3: ldw_d0_mem(Cp.push_v1); break;
                case 4: ldbe_d0_mem(Cp.push_v1); break;
                case 5: ldb_d0_mem(Cp.push_v1); break;
                case 6: ld_d0_k(Cp.push_v1); break;
                case 7:
                case 11: if (cmp != 0)
                        test_d0();
                    break;
                case 8: andi_d0(0xFFFF); break;
                case 9: extw_d0(); break;
                case 10: andi_d0(0xFF); break;
                case 12: ld_d0_k(Cp.push_v1); break;
                case 13:
                    ld_d0_d1();
                    break;
                case 21:
                case 22:
                case 23:
                    BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: opt_pop_d0 {0};",PxArmCod32Net.flag_push);
                    BuilderUtils.fprintf(PxArmCod32Net.ferr,"\r\n**** ERRORE: opt_pop_d0 {0};",PxArmCod32Net.flag_push);
                    PxArmCod32Net.cerr++;
                    break;
            }
            // Kinds 0-6 have just been loaded and need the compare here; kinds 7 and 11 received
            // it in the switch.
            if (cmp != 0 && PxArmCod32Net.flag_push <= 6)
                test_d0();
            PxArmCod32Net.flag_push = 0;
        }

        /// <summary>
        /// Loads the byte at ad into r2, zero-extended, as the bit-logic state.
        /// </summary>
        static public void ldbv_plc(int ad)
        {
            ldb_d2_mem(ad);
        }

        /// <summary>
        /// Emits bfc r0 clearing bits lsb through msb, width msb - lsb + 1. The second halfword
        /// keeps msb in its low five bits and splits lsb into bits 2-4 at positions 12-14 and bits
        /// 0-1 at positions 6-7. Example: clear_bits(1,31) has width 31 and leaves only bit 0.
        /// Either argument outside 0-31 reports "bit ovf" and emits nothing.
        /// </summary>
        public static void clear_bits(int lsb, int msb)
        {
            if (lsb < 0 || lsb > 31 || msb < 0 || msb > 31)
            {
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: bit ovf ;");
                BuilderUtils.fprintf(PxArmCod32Net.ferr,  "\r\n**** ERRORE: bit ovf ;");
                PxArmCod32Net.cerr++;
            }
            else
            {
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   bfc r0,#{0},#{1}\t\t\t;",lsb, (msb - lsb + 1));
                PxArmCod32Net.asm_code_(0xF36F);
                PxArmCod32Net.asm_16_(((lsb & 0x1C) << 10) | ((lsb & 3) << 6) | msb);
            }
        }

        /// <summary>
        /// r0 |= mask, with mask loaded into r1 first, so r1 is overwritten.
        /// </summary>
        public static void or_d0(int mask)
        {
            asm_movi_reg(1, mask);
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   orrs r0,r1\t\t\t;");
            PxArmCod32Net.asm_code_(C_ORRS_R0_R1);
        }

        /// <summary>
        /// Shifts r2 right by b; shiftr_reg rejects b above 8.
        /// </summary>
        public static void shr_plc(int b)
        {
            shiftr_reg(2, b);
        }
        static private void ld_d0_d1()
        {
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   mov r1,r0\t\t\t;");
            PxArmCod32Net.asm_code_(C_MOV_R0_R1);
        }
        /// <summary>
        /// Sets flags from r0 against 0 for a following beq.w or bne.w.
        /// </summary>
        static private void test_d0()
        {
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   cmp r0,#0\t\t\t;");
            PxArmCod32Net.asm_code_(C_CMP_R0_0);
        }


        /// <summary>
        /// Stores a pair: r0 at ad and D1 at ad+4.
        /// </summary>
        static private void ld_mem_f0(int ad)
        {
            ld_mem_d0(ad);
            ld_mem_d1(ad + 4);
        }

        public static void inc_d0()
        {
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   adds r0,#1\t\t\t;");
            PxArmCod32Net.asm_code_(C_INC_R0);
        }

        public static void dec_d0()
        {
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   subs r0,#1\t\t\t;");
            PxArmCod32Net.asm_code_(C_DEC_R0);
        }

        /// <summary>
        /// Stores r0 as a word at ad: frame addresses through asm_str_r4, others by setting r6 to
        /// ad and writing [r6,#0].
        /// </summary>
        static public void ld_mem_d0(int ad)
        {
	        if (ad >START_VSTACK_CMP)
	        {
		        ad-=START_VSTACK;
		        asm_str_r4(0, ad);
	        }
	        else
	        {
		        asm_movi_r6(ad);
		        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   str r0,[r6,#0]\t\t;");
		        PxArmCod32Net.asm_code_(C_STR_R0_R6);
	        }
        }

        /// <summary>
        /// Stores r1 at ad: frame addresses use asm_str_r4, others the D/A-named MOVE.L with a
        /// 32-bit address, which leaves r6 and opt_r6 untouched.
        /// </summary>
        static private void ld_mem_d1(int ad)
        {
	        if (ad>START_VSTACK_CMP)
	        {
		        ad -= START_VSTACK;
		        asm_str_r4(1, ad);
	        }
	        else
	        {
		        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   MOVE.L D1,({0:X}H)\t\t;",ad);
		        PxArmCod32Net.asm_code(C_MOVL_D1_MEM);
		        PxArmCod32Net.asm_32(ad);
	        }
        }
        /// <summary>
        /// Brings a two-word value into r0 (first word) and D1 (second): kind 0 pops both in that
        /// order, kind 21 loads push_v1 and push_v2 as constants, kind 23 loads the words at
        /// push_v1 and push_v1+4, and kind 22 means the pair is already there. Any other kind
        /// reports an error.
        /// </summary>
        static private void opt_pop_f0()
        {
            if (PxArmCod32Net.flag_cv != 0)
                scrivi_push();
            switch (PxArmCod32Net.flag_push)
            {
                case 0:
                    pop_d0();
                    pop_d1();
                    break;

                case 21:
                    ld_d0_k(Cp.push_v1);
                    ld_d1_k(Cp.push_v2);
                    break;
                case 23:
                    ld_d0_mem(Cp.push_v1);
                    ld_d1_mem((Cp.push_v1 + 4));
                    break;
                case 22:
                    break;
                default:
                    BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: pop_vf {0};",PxArmCod32Net.flag_push);
                    BuilderUtils.fprintf(PxArmCod32Net.ferr, "\r\n**** ERRORE: pop_vf {0};",PxArmCod32Net.flag_push);
                    PxArmCod32Net.cerr++;
                    break;
            }
            PxArmCod32Net.flag_push = 0;
        }

        /// <summary>
        /// Word load into r1 from ad, through r4 or r6.
        /// </summary>
        static private void ld_d1_mem(int ad)
        {
	        if (ad>START_VSTACK_CMP)
	        {
		        ad-=START_VSTACK;
		        asm_ldr_r4(1, ad);
	        }
	        else
	        {
		        asm_movi_r6(ad);
		        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ldr r1,[r6,#0]\t\t;");
		        PxArmCod32Net.asm_code_(C_LDR_R1_R6);
	        }
        }

        /// <summary>
        /// Word load into r0 from ad, through r4 or r6; kinds 1 and 23 and the countdown helpers
        /// read with it.
        /// </summary>
        static public void ld_d0_mem(int ad)
        {
	        if (ad>START_VSTACK_CMP)
	        {
		        ad-=START_VSTACK;
		        asm_ldr_r4(0, ad);
	        }
	        else
	        {
		        asm_movi_r6(ad);
		        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ldr r0,[r6,#0]\t\t;");
		        PxArmCod32Net.asm_code_(C_LDR_R0_R6);
	        }
        }

        static private void ld_d1_k(int push_v1)
        {
            asm_movi_reg(1, push_v1);
        }
        static public void pop_d0()
        {
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   pop {r0}\t\t\t\t;");
            PxArmCod32Net.asm_code_(C_POP_R0);
        }
        static private void pop_d1()
        {
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   pop {r1}\t\t\t\t;");
            PxArmCod32Net.asm_code_(C_POP_R1);
        }
        static private void pop_d2()
        {
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   pop {r2}\t\t\t\t;");
            PxArmCod32Net.asm_code_(C_POP_R2);
        }
        static private void ld_d2_d0()
        {
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   mov r2,r0\t\t\t;");
            PxArmCod32Net.asm_code_(C_MOV_R2_R0);
        }

        /// <summary>
        /// Byte load into r2, zero-extended; ldbv_plc and kind 5 of opt_pop_d2 use it.
        /// </summary>
        static private void ldb_d2_mem(int ad)
        {
	        if (ad >START_VSTACK_CMP)
	        {
	            ad-=START_VSTACK;
		        asm_ldrb_r4(2, ad);
	        }
	        else
	        {
		        asm_movi_r6(ad);
		        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ldrb r2,[r6,#0]\t\t;");
		        PxArmCod32Net.asm_code_(C_LDRB_R2_R6);
	        }
        }
        static private void ld_d2_k(int push_v1)
        {
            asm_movi_reg(2, push_v1);
        }

        /// <summary>
        /// Word load into r2 for kind 1 of opt_pop_d2.
        /// </summary>
        static private void ld_d2_mem(int ad)
        {
	        if (ad >START_VSTACK_CMP)
	        {
		        ad-=START_VSTACK;
		        asm_ldr_r4(2, ad);
	        }
	        else
	        {
		        asm_movi_r6(ad);
		        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ldr r2,[r6,#0]\t\t;");
		        PxArmCod32Net.asm_code_(C_LDR_R2_R6);
	        }
        }
        static private void ldw_d2_mem(int ad)
        {
	        if (ad >START_VSTACK_CMP)
	        {
		        ad-=START_VSTACK;
		        asm_ldrh_r4(2, ad);
            }
	        else
            {
		        asm_movi_r6(ad);
		        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ldrh r2,[r6,#0]\t\t;");
		        PxArmCod32Net.asm_code_(C_LDRH_R2_R6);
	        }
        }


        /// <summary>
        /// Reads a word through the pointer kept at ad into r0, from [r1] or from [r1 + r2*4] when
        /// idx is nonzero, and leaves it pending as kind 7. The flush comes first because a pending
        /// kind 7 value lives in r0, which the read overwrites.
        /// </summary>
        static public void push_punt(int ad, sbyte idx)
        {
            scrivi_push();
            ld_d1_mem(ad);
            if (idx != 0)
            {
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ldr r0,[r1,r2,LSL #2]\t;");
                PxArmCod32Net.asm_code_(C_LDR_R0_R1_R2);
                PxArmCod32Net.asm_16_(C_ST_LD_SHIFT_2);
            }
            else
            {
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ldr r0,[r1]\t\t\t;");
                PxArmCod32Net.asm_code_(C_LDR_R0_R1);
            }
            PxArmCod32Net.flag_push = 7;
        }


        /// <summary>
        /// Halfword read through the pointer, zero-extended; with idx the address is r1 + r2*2.
        /// </summary>
        static public void pushw_punt(int ad, sbyte idx)
        {
            scrivi_push();
            ld_d1_mem(ad);
            if (idx != 0)
            {
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ldrh r0,[r1,r2,LSL #1]\t;");
                PxArmCod32Net.asm_code_(C_LDRH_R0_R1_R2);
                PxArmCod32Net.asm_16_(C_ST_LD_SHIFT_1);
            }
            else
            {
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ldrh r0,[r1]\t\t\t;");
                PxArmCod32Net.asm_code_(C_LDRH_R0_R1);
            }
            PxArmCod32Net.flag_push = 7;
        }


        /// <summary>
        /// Byte read through the pointer, zero-extended; with idx the address is r1 + r2.
        /// </summary>
        static public void pushb_punt(int ad, sbyte idx)
        {
            scrivi_push();
            ld_d1_mem(ad);
            if (idx != 0)
            {
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ldrb r0,[r1,r2]\t;");
                PxArmCod32Net.asm_code_(C_LDRB_R0_R1_R2);
            }
            else
            {
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ldrb r0,[r1]\t\t\t;");
                PxArmCod32Net.asm_code_(C_LDRB_R0_R1);
            }
            PxArmCod32Net.flag_push = 7;
        }


        /// <summary>
        /// Byte read through the pointer, then sign-extended with sxtb.
        /// </summary>
        static public void pushbe_punt(int ad, sbyte idx)
        {
            scrivi_push();
            ld_d1_mem(ad);
            if (idx != 0)
            {
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ldrb r0,[r1,r2]\t;");
                PxArmCod32Net.asm_code_(C_LDRB_R0_R1_R2);
            }
            else
            {
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ldrb r0,[r1]\t\t\t;");
                PxArmCod32Net.asm_code_(C_LDRB_R0_R1);
            }
            extb_d0();
            PxArmCod32Net.flag_push = 7;
        }


        /// <summary>
        /// Halfword read through the pointer, then sign-extended with sxth.
        /// </summary>
        static public void pushwe_punt(int ad, sbyte idx)
        {
            scrivi_push();
            ld_d1_mem(ad);
            if (idx != 0)
            {
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ldrh r0,[r1,r2,LSL #1]\t;");
                PxArmCod32Net.asm_code_(C_LDRH_R0_R1_R2);
                PxArmCod32Net.asm_16_(C_ST_LD_SHIFT_1);
            }
            else
            {
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ldrh r0,[r1]\t\t\t;");
                PxArmCod32Net.asm_code_(C_LDRH_R0_R1);
            }
            extw_d0();
            PxArmCod32Net.flag_push = 7;
        }

        /// <summary>
        /// Reads the byte at ad + r2 into r0, sign-extended, with r6 set to ad; frame-range arrays
        /// report an error.
        /// </summary>
        static public void pushbe_vet(int ad, sbyte idx)
        {
            scrivi_push();
            if (ad > START_VSTACK_CMP)
            {
                ad -= START_VSTACK;
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: pushbe_vet VSTACK;");
                BuilderUtils.fprintf(PxArmCod32Net.ferr, "\r\n**** ERRORE: pushbe_vet VSTACK;");
                PxArmCod32Net.cerr++;
            }
            else
            {
                asm_movi_r6(ad);
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ldrb r0,[r6,r2]\t;");
                PxArmCod32Net.asm_code_(C_LDRB_R0_R6_R2);
            }
            extb_d0();
            PxArmCod32Net.flag_push = 7;
        }

        /// <summary>
        /// Reads the byte at ad + r2 into r0, zero-extended, leaving kind 7.
        /// </summary>
        static public void pushb_vet(int ad)
        {
            scrivi_push();
            if (ad > START_VSTACK_CMP)
            {
                ad -= START_VSTACK;
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: pushb_vet VSTACK;");
                BuilderUtils.fprintf(PxArmCod32Net.ferr, "\r\n**** ERRORE: pushb_vet VSTACK;");
                PxArmCod32Net.cerr++;
            }
            else
            {
                asm_movi_r6(ad);
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ldrb r0,[r6,r2]\t;");
                PxArmCod32Net.asm_code_(C_LDRB_R0_R6_R2);
            }
            PxArmCod32Net.flag_push = 7;
        }


        static public void push_pvet(int ad)
        {
            scrivi_push();
            if (ad > START_VSTACK_CMP)
            {
                ad -= START_VSTACK;
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: push_pvet VSTACK;");
                BuilderUtils.fprintf(PxArmCod32Net.ferr, "\r\n**** ERRORE: push_pvet VSTACK;");
                PxArmCod32Net.cerr++;
            }
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ADD.L #0{0:X},D1\t\t;",ad);
            PxArmCod32Net.asm_code(C_ADDI_D1);
            PxArmCod32Net.flag_push = 13;
        }


        /// <summary>
        /// Reads the halfword at ad + r2*2 into r0, zero-extended.
        /// </summary>
        static public void pushw_vet(int ad)
        {
            scrivi_push();
            if (ad > START_VSTACK_CMP)
            {
                ad -= START_VSTACK;
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: pushw_vet VSTACK;");
                BuilderUtils.fprintf(PxArmCod32Net.ferr, "\r\n**** ERRORE: pushw_vet VSTACK;");
                PxArmCod32Net.cerr++;
            }
            else
            {
                asm_movi_r6(ad);
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ldrh r0,[r6,r2,LSL #1]\t;");
                PxArmCod32Net.asm_code_(C_LDRH_R0_R6_R2);
                PxArmCod32Net.asm_16_(C_ST_LD_SHIFT_1);
            }
            PxArmCod32Net.flag_push = 7;
        }

        /// <summary>
        /// Reads the halfword at ad + r2*2 into r0 and sign-extends it.
        /// </summary>
        static public void pushwe_vet(int ad)
        {
            scrivi_push();
            if (ad > START_VSTACK_CMP)
            {
                ad -= START_VSTACK;
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: pushwe_vet VSTACK;");
                BuilderUtils.fprintf(PxArmCod32Net.ferr, "\r\n**** ERRORE: pushwe_vet VSTACK;");
                PxArmCod32Net.cerr++;
            }
            else
            {
                asm_movi_r6(ad);
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ldrh r0,[r6,r2,LSL #1]\t;");
                PxArmCod32Net.asm_code_(C_LDRH_R0_R6_R2);
                PxArmCod32Net.asm_16_(C_ST_LD_SHIFT_1);
            }
            extw_d0();
            PxArmCod32Net.flag_push = 7;
        }


        /// <summary>
        /// Reads the word at ad + r2*4 into r0, leaving kind 7.
        /// </summary>
        static public void push_vet(int ad)
        {
            scrivi_push();
            if (ad > START_VSTACK_CMP)
            {
                ad -= START_VSTACK;
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: push_vet VSTACK;");
                BuilderUtils.fprintf(PxArmCod32Net.ferr, "\r\n**** ERRORE: push_vet VSTACK;");
                PxArmCod32Net.cerr++;
            }
            else
            {
                asm_movi_r6(ad);
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ldr r0,[r6,r2,LSL #2]\t;");
                PxArmCod32Net.asm_code_(C_LDR_R0_R6_R2);
                PxArmCod32Net.asm_16_(C_ST_LD_SHIFT_2);
            }
            PxArmCod32Net.flag_push = 7;
        }

        /// <summary>
        /// Reads element r2 of the 8-byte array at ad into D0 and D1, doubling D2 as popf_vet does
        /// so the offsets become index*8 and index*8+4, and leaves kind 22.
        /// </summary>
        static public void pushf_vet(int ad, sbyte idx)
        {
         scrivi_push();
	    if (ad>START_VSTACK_CMP)
	    {
	     ad-=START_VSTACK;
		    BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: pushf_vet VSTACK;");
			BuilderUtils.fprintf(PxArmCod32Net.ferr, "\r\n**** ERRORE: pushf_vet VSTACK;");
		    PxArmCod32Net.cerr++;
	    }
	    else
	    {
		    BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   LEA #0{0:X}H,A0\t\t;",ad);
		    PxArmCod32Net.asm_code(C_LEA_A0);
		    PxArmCod32Net.asm_32(ad);
		    if (idx != 0)
	        {
		        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   LSL.L #1,D2\t\t;");
		        PxArmCod32Net.asm_code(C_LSL_D2_1);
		        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   MOVE.L A0@(0,D2*4),D0\t\t;");
		        PxArmCod32Net.asm_code(C_MOVL_A0_D0);
		        PxArmCod32Net.asm_16(0x2C00); 
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   MOVE.L A0@(4,D2*4),D1\t\t;");
		        PxArmCod32Net.asm_code(C_MOVL_A0_D1);
		        PxArmCod32Net.asm_16(0x2C04);
  	        }
	        else
	        {
	            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: pushf_vet idx=0;");
		        BuilderUtils.fprintf(PxArmCod32Net.ferr, "\r\n**** ERRORE: pushf_vet idx=0;");
		        PxArmCod32Net.cerr++;
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   MOVE.L (A0),D0\t\t;");
		        PxArmCod32Net.asm_code(C_MOVL_PA0_D0);
    	    }
	    }
	    PxArmCod32Net.flag_push = 22;
        }
        /// <summary>
        /// Reads a pair through the pointer kept at ad into D0 and D1 and leaves kind 22.
        /// </summary>
        static public void pushf_punt(int ad, sbyte idx)
        {
            scrivi_push();
            ld_a0_mem(ad);
            if (idx != 0)
            {
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: pushf_punt;");
                BuilderUtils.fprintf(PxArmCod32Net.ferr, "\r\n**** ERRORE: pushf_punt;");
                PxArmCod32Net.cerr++;
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   MOVE.L A0@(0,D2*4),D0\t\t;");
                PxArmCod32Net.asm_code(C_MOVL_A0_D0);
                PxArmCod32Net.asm_16(0x2C00);
            }
            else
            {
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   MOVE.L (A0),D0\t\t;");
                PxArmCod32Net.asm_code(C_MOVL_PA0_D0);
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   MOVE.L (A0+4),D1\t\t;");
                PxArmCod32Net.asm_code(C_MOVL_PA0D_D1);
                PxArmCod32Net.asm_16(0x0004);
            }
            PxArmCod32Net.flag_push = 22;
        }

        /// <summary>
        /// Loads a pointer into A0: frame addresses use A6 with the 16-bit offset ad -
        /// START_VSTACK, others a 32-bit absolute address.
        /// </summary>
        static private void ld_a0_mem(int ad)
        {
            if (ad > START_VSTACK_CMP)
            {
                ad -= START_VSTACK;
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   MOVE.L A6@({0}),A0\t\t;", ad);
                PxArmCod32Net.asm_code(C_MOVL_A6I_A0);
                PxArmCod32Net.asm_16(ad);
            }
            else
            {
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   MOVE.L (0{0:X}H),A0\t\t;",ad);
                PxArmCod32Net.asm_code(C_MOVL_MEM_A0);
                PxArmCod32Net.asm_32(ad);
            }
        }
        static private void ldwe_d2_mem(int ad)
        {
            if (ad > START_VSTACK_CMP)
            {
                ad -= START_VSTACK;
                asm_ldrh_r4(2, ad);
            }
            else
            {
                asm_movi_r6(ad);
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ldrh r2,[r6,#0]\t\t;");
                PxArmCod32Net.asm_code_(C_LDRH_R2_R6);
            }
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   sxth r2,r2\t\t\t;");
            PxArmCod32Net.asm_code_(C_SXTH_R2);
        }

        static private void ldbe_d2_mem(int ad)
        {
            if (ad > START_VSTACK_CMP)
            {
                ad -= START_VSTACK;
                asm_ldrb_r4(2, ad);
            }
            else
            {
                asm_movi_r6(ad);
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ldrb r2,[r6,#0]\t\t;");
                PxArmCod32Net.asm_code_(C_LDRB_R2_R6);
            }
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   sxtb r2,r2\t\t\t;");
            PxArmCod32Net.asm_code_(C_SXTB_R2);
        }

        /// <summary>
        /// Pushes bits 8-15, bits 16-31 and bits 0-7 of ad as three words, calls CALL_pxco_readobj
        /// and drops the 12 bytes they occupy; r0 is overwritten by each push.
        /// </summary>
        static public void push_can(int ad)
        {
            push_k((ad>> 8) & 0xFF);
	        push_k((ad>>16) & 0xFFFF);
	        push_k((ad)     & 0xFF);
	    
	        call_lib("CALL_pxco_readobj",CALL_pxco_readobj);
	        add_sp(12);
        }
        /// <summary>
        /// Emits lsrs reg,reg,#b for b from 1 to 8; 0 emits nothing and above 8 reports an error.
        /// The 16-bit form puts b in bits 6-10 and reg in both the source field (bits 3-5) and the
        /// destination field (bits 0-2).
        /// </summary>
        public static void shiftr_reg(int reg, int b)
        {
            if (b > 8)
            {
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: shift_d0>8 ;");
                BuilderUtils.fprintf(PxArmCod32Net.ferr, "\r\n**** ERRORE: shift_d0>8 ;");
                PxArmCod32Net.cerr++;
            }
            else if(b!=0)
            {
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   lsrs r{0},#{1}\t\t\t;",reg,b);
                PxArmCod32Net.asm_code_(C_LSRI | (b << 6) | (reg << 3) | reg);
            }
        }
        static private void pushbe_v(int ad)
        {
            ldbe_d0_mem(ad);
            push_r0();
        }

        /// <summary>
        /// Requests a conversion for the next flush; when the opposite one is pending it is
        /// cancelled instead and flag_cv becomes 0, so neither runtime call is emitted. Example:
        /// cv_ftol followed by cv_ltof leaves 0.
        /// </summary>
        public static void cv_ltof()
        {
            if(PxArmCod32Net.flag_cv == 2)
                PxArmCod32Net.flag_cv = 0;
            else
                PxArmCod32Net.flag_cv = 1;
        }


        static private void pushb_v(int ad)
        {
            ldb_d0_mem(ad);
            push_r0();
        }

        /// <summary>
        /// Loads k into r0 with asm_movi_reg and pushes it, overwriting r0.
        /// </summary>
        static private void push_k(int k)
        {
            asm_movi_reg(0, k);
            push_r0();
        }

        /// <summary>
        /// Stores the low byte of k at the absolute address ad by way of r0; frame addresses report
        /// an error.
        /// </summary>
        static public void ldb_mem_k(int ad, int k)
        {
            ld_d0_k(k);
	        if (ad>START_VSTACK_CMP)
	        {
		        ad=ad-START_VSTACK+OFF_B;
		        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: ldb_mem_k VSTACK;");
		        BuilderUtils.fprintf(PxArmCod32Net.ferr, "\r\n**** ERRORE: ldb_mem_k VSTACK;");
		        PxArmCod32Net.cerr++;
            }
	        else
	        {
		        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   MOVE.B D0,({0:X}H)\t\t;",ad);
		        PxArmCod32Net.asm_code(C_MOVB_D0_MEM);
		        PxArmCod32Net.asm_32(ad);
	        }
        }

        /// <summary>
        /// Loads a constant into r0, except that a value in the frame range is taken as a frame
        /// address and becomes r4 plus offset. Example: START_VSTACK - 20 gives subw r0,r4,#20.
        /// push_ad and kind 12 rely on this to produce addresses of frame slots.
        /// </summary>
        static public void ld_d0_k(int ad)
        {
	        if (ad>START_VSTACK_CMP)
	        {
		        ad-=START_VSTACK;
                asm_add_r0_r4(ad);
            }
	        else
		        asm_movi_reg(0, ad);
        }

        /// <summary>
        /// Turns flags into a boolean: ite eq followed by movs r0,#1 and movs r0,#0 leaves r0 1
        /// when Z is set and 0 otherwise, marked as kind 11. Both constants fit one 16-bit movs, so
        /// exactly the two instructions the ITE covers follow it. The flags have to come from an
        /// earlier instruction such as the cmp in cmp_stack; the other cmp_* methods differ only in
        /// the condition.
        /// </summary>
        static public void cmp_eq()
        {
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   [... ite eq\t\t\t;");
            PxArmCod32Net.asm_code_(C_ITE_EQ);
            asm_movi_reg(0, 1);
            asm_movi_reg(0, 0);
            BuilderUtils.fprintf(PxArmCod32Net.t, " ...]");
            PxArmCod32Net.flag_push = 11;
        }
        static public void cmp_ne()
        {
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   [... ite ne\t\t\t;");
            PxArmCod32Net.asm_code_(C_ITE_NE);
            asm_movi_reg(0, 1);
            asm_movi_reg(0, 0);
            BuilderUtils.fprintf(PxArmCod32Net.t, " ...]");
            PxArmCod32Net.flag_push = 11;
        }

        /// <summary>
        /// After cmp_stack, r0 becomes 1 when left &lt; right as signed values.
        /// </summary>
        static public void cmp_lt()
        {
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   [... ite lt\t\t\t;");
            PxArmCod32Net.asm_code_(C_ITE_LT);
            asm_movi_reg(0, 1);
            asm_movi_reg(0, 0);
            BuilderUtils.fprintf(PxArmCod32Net.t, " ...]");
            PxArmCod32Net.flag_push = 11;
        }

        static public void cmp_le()
        {
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   [... ite le\t\t\t;");
            PxArmCod32Net.asm_code_(C_ITE_LE);
            asm_movi_reg(0, 1);
            asm_movi_reg(0, 0);
            BuilderUtils.fprintf(PxArmCod32Net.t, " ...]");
            PxArmCod32Net.flag_push = 11;
        }

        static public void cmp_gt()
        {
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   [... ite gt\t\t\t;");
            PxArmCod32Net.asm_code_(C_ITE_GT);
            asm_movi_reg(0, 1);
            asm_movi_reg(0, 0);
            BuilderUtils.fprintf(PxArmCod32Net.t, " ...]");
            PxArmCod32Net.flag_push = 11;
        }


        static public void cmp_ge()
        {
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   [... ite ge\t\t\t;");
            PxArmCod32Net.asm_code_(C_ITE_GE);
            asm_movi_reg(0, 1);
            asm_movi_reg(0, 0);
            BuilderUtils.fprintf(PxArmCod32Net.t, " ...]");
            PxArmCod32Net.flag_push = 11;
        }
        /// <summary>
        /// Pops left into r0 after the right operand goes to r1, then cmp r0,r1 sets flags for left
        /// - right for the cmp_* and jump_* methods; no value is left pending.
        /// </summary>
        static public void cmp_stack()
        {
            opt_pop_d1();
            pop_d0();
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   cmp r0,r1\t\t\t;");
            PxArmCod32Net.asm_code_(C_CMP);
        }

        /// <summary>
        /// Logical or: orrs r0,r1 sets Z only when both operands are 0, and cmp_ne turns that into
        /// 1 or 0.
        /// </summary>
        static public void or_stack()
        {
            opt_pop_d1();
            pop_d0();
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   orrs r0,r1\t\t\t;");
            PxArmCod32Net.asm_code_(C_ORRS_R0_R1);
            cmp_ne();                              /* setta i flag */

        }
        /// <summary>
        /// Logical not: opt_pop_d0(1) compares the value with 0 and cmp_eq yields 1 when it was 0.
        /// </summary>
        static public void not_stack()
        {
            opt_pop_d0(1);
            cmp_eq();                          /* setta i flag */
        }
        /// <summary>
        /// Logical and of the top value in r0 and the popped one in r1, giving 1 or 0 as kind 11. A
        /// cbz lands at its own address plus 4 plus the offset, so the first one (offset 4) jumps
        /// past the next three halfwords and leaves r0 at 0; otherwise ld_d0_d1 runs and the second
        /// cbz (offset 0) skips only the movs. The movs r0,#1 runs only when neither branch was
        /// taken; the offsets depend on each skipped instruction being 16 bits.
        /// </summary>
        static public void and_stack()
        {
            opt_pop_d0(0);
            pop_d1();
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   cbz r0,#4\t\t\t;");
            PxArmCod32Net.asm_code_(C_CBZ_R0 + 16);
            ld_d0_d1();
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   cbz r0,#0\t\t\t;");
            PxArmCod32Net.asm_code_(C_CBZ_R0);
            asm_movi_reg(0, 1);  /* setta i flag */
            PxArmCod32Net.flag_push = 11;
        }

        /// <summary>
        /// Records "pc BRL label" with pc read before the two halfwords are emitted, then emits the
        /// wide unconditional branch with zero offset.
        /// </summary>
        static public void jump(string label)
        {
            BuilderUtils.fprintf(PxArmCod32Net.jp, "{0} BRL {1}\r\n",PxArmCod32Net.pc,label);
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   b.w {0}\t\t;",label);
            PxArmCod32Net.asm_code_(C_BW0);
            PxArmCod32Net.asm_16_(C_BW1);
        }

        /// <summary>
        /// Branches to label when the value is nonzero: opt_pop_d0(1) compares it with 0 and bne.w
        /// tests the result.
        /// </summary>
        static public void jump_v(string label)
        {
            opt_pop_d0(1);
            BuilderUtils.fprintf(PxArmCod32Net.jp, "{0} BR {1}\r\n",PxArmCod32Net.pc,label);
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   bne.w {0}\t\t;",label);
            PxArmCod32Net.asm_code_(C_BNEW);
            PxArmCod32Net.asm_16_(C_BCOND_1);
        }
        /// <summary>
        /// Branches to label when the value is zero, through jump_eq after the compare with 0.
        /// </summary>
        static public void jump_f(string label)
        {
            opt_pop_d0(1);
            jump_eq(label);
        }

        /// <summary>
        /// Accepts only kind 11, the 0 or 1 left by a cmp_* method; any other kind reports an error
        /// and emits nothing.
        /// </summary>
        static public void jumpf_v(string label)
        {
            if (PxArmCod32Net.flag_push == 11)
                jump_v(label);
            else
            {
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: jump_f float {0};",PxArmCod32Net.flag_push);
                BuilderUtils.fprintf(PxArmCod32Net.ferr, "\r\n**** ERRORE: jump_f float {0};",PxArmCod32Net.flag_push);
                PxArmCod32Net.cerr++;
            }
        }
        static public void jumpf_f(string label)
        {
            if (PxArmCod32Net.flag_push == 11)
                jump_f(label);
            else
            {
                BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n**** ERRORE: jump_f float {0};",PxArmCod32Net.flag_push);
                BuilderUtils.fprintf(PxArmCod32Net.ferr, "\r\n**** ERRORE: jump_f float {0};",PxArmCod32Net.flag_push);
                PxArmCod32Net.cerr++;
            }
        }
        /// <summary>
        /// Records "pc BR label" and emits the wide conditional branch with zero offset for
        /// asm_branch_code to fill; it branches on the flags as they stand, so nothing between the
        /// compare and this call may change them. jump_ne..jump_ge differ only in the condition.
        /// </summary>
        static public void jump_eq(string label)
        {
            BuilderUtils.fprintf(PxArmCod32Net.jp, "{0} BR {1}\r\n",PxArmCod32Net.pc,label);
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   beq.w {0}\t\t;",label);
            PxArmCod32Net.asm_code_(C_BEQW);
            PxArmCod32Net.asm_16_(C_BCOND_1);
        }

        static public void jump_ne(string label)
        {
            BuilderUtils.fprintf(PxArmCod32Net.jp, "{0} BR {1}\r\n",PxArmCod32Net.pc,label);
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   bne.w {0}\t\t;",label);
            PxArmCod32Net.asm_code_(C_BNEW);
            PxArmCod32Net.asm_16_(C_BCOND_1);
        }

        static public void jump_lt(string label)
        {
            BuilderUtils.fprintf(PxArmCod32Net.jp, "{0} BR {1}\r\n",PxArmCod32Net.pc,label);
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   blt.w {0}\t\t;",label);
            PxArmCod32Net.asm_code_(C_BLTW);
            PxArmCod32Net.asm_16_(C_BCOND_1);
        }
        static public void jump_le(string label)
        {
            BuilderUtils.fprintf(PxArmCod32Net.jp, "{0} BR {1}\r\n",PxArmCod32Net.pc,label);
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ble.w {0}\t\t;",label);
            PxArmCod32Net.asm_code_(C_BLEW);
            PxArmCod32Net.asm_16_(C_BCOND_1);
        }

        static public void jump_gt(string label)
        {
            BuilderUtils.fprintf(PxArmCod32Net.jp, "{0} BR {1}\r\n",PxArmCod32Net.pc,label);
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   bgt.w {0}\t\t;",label);
            PxArmCod32Net.asm_code_(C_BGTW);
            PxArmCod32Net.asm_16_(C_BCOND_1);
        }

        static public void jump_ge(string label)
        {
            BuilderUtils.fprintf(PxArmCod32Net.jp, "{0} BR {1}\r\n",PxArmCod32Net.pc,label);
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   bge.w {0}\t\t;",label);
            PxArmCod32Net.asm_code_(C_BGEW);
            PxArmCod32Net.asm_16_(C_BCOND_1);
        }

        /// <summary>
        /// Compares two pushed pairs through CALL_FCMP, drops their 16 bytes and sets flags from D0
        /// with TST for a following jump_* method.
        /// </summary>
        static public void cmp_stackf()
        {
	        scrivi_push();
	        call_lib("CALL_FCMP",CALL_FCMP);
	        add_sp(16);
	        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   TST.L D0\t\t;");
	        PxArmCod32Net.asm_code(C_TST_D0);
        } 

        /// <summary>
        /// Pushes the address of label: records "pc CALL label" before a movw/movt r5 pair with
        /// zero immediates, whose eight bytes have the layout asm_call_code and asm_ld_label fill,
        /// then pushes r5.
        /// </summary>
        static public void push_label(string label)
        {
	        BuilderUtils.fprintf(PxArmCod32Net.jp, "{0} CALL {1}\r\n",PxArmCod32Net.pc,label);
	        asm_movw_reg(5, 0);
	        asm_movt_reg(5, 0);
	        BuilderUtils.fprintf(PxArmCod32Net.t, "[r5: #{0}];",label);
	        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   push {r5}\t\t\t;");
	        PxArmCod32Net.asm_code_(C_PUSH_R5);
        }

        /// <summary>
        /// Pushes the address ad, with frame addresses resolved against r4 by ld_d0_k.
        /// </summary>
        static private void push_ad(int ad)
        {
	        ld_d0_k(ad);
	        push_r0();
        }

        static private void push_d1()
        {
	        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   MOVE.L D1,-(A7)\t\t;");
	        PxArmCod32Net.asm_code(C_PUSH_D1);
        }

        /// <summary>
        /// ANDI.L with the 32-bit immediate k; kinds 8 and 10 use it for their 16-bit and 8-bit
        /// masks.
        /// </summary>
        static private void andi_d0(int k)
        {
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   ANDI.L #{0},D0\t\t;",k);
            PxArmCod32Net.asm_code(C_ANDI_D0);
            PxArmCod32Net.asm_32(k);
        }

        /// <summary>
        /// Emits add sp,#ss, splitting ss into the low byte, bits 8-10 at bits 12-14 of the second
        /// halfword and bit 11 at bit 10 of the first. The callers here pass 4, 8, 12, 16 or 24.
        /// </summary>
        static public void add_sp(short ss)
        {
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   add sp,#{0}\t\t\t;",ss);
            // ss>>1 & 0x400 parses as (ss >> 1) & 0x400, moving bit 11 to bit 10.
            PxArmCod32Net.asm_code_((0xf10d | (ss>>1 &0x400)));
            PxArmCod32Net.asm_16_(((0x0D<<8)|(ss &0xff))|((ss & 0x0700) <<4));
        }

        static public void cv_ftol()
        {
            if (PxArmCod32Net.flag_cv == 1)
                PxArmCod32Net.flag_cv = 0;
            else
                PxArmCod32Net.flag_cv = 2;
        }

        /// <summary>
        /// Function prologue: push_pc saves r4-r6 and lr, r4 takes sp as the frame base for every
        /// r4-relative access, and sp drops by ss bytes, so frame slots sit at negative offsets
        /// from r4; ss is split into fields as in add_sp.
        /// </summary>
        public static void begin_fun(int ss)
        {
            push_pc();
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   mov r4,sp\t\t\t;");
            PxArmCod32Net.asm_code_(C_MOV_R4_SP);
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   sub sp,#{0}\t\t\t;",ss);
            PxArmCod32Net.asm_code_((0xf1ad | (ss>>1 &0x400)));
            PxArmCod32Net.asm_16_(((0x0D<<8)|(ss &0xff))|((ss & 0x0700) <<4));
        }
        /// <summary>
        /// Restores sp from r4, dropping the frame and anything still pushed, so the pop in
        /// return_call finds the registers push_pc saved.
        /// </summary>
        public static void end_fun(int ss)
        {
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   mov sp,r4\t\t\t;");
            PxArmCod32Net.asm_code_(C_MOV_SP_R4);
        }

        /// <summary>
        /// Pops r4, r5, r6 and the saved lr into pc, returning, and closes the listing block opened
        /// by push_pc.
        /// </summary>
        public static void return_call()
        {
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   pop {r4,r5,r6,pc}\t;");
            PxArmCod32Net.asm_code_(C_POP_PC);
            BuilderUtils.fprintf(PxArmCod32Net.t, "---------- }");

        }

        /// <summary>
        /// Loads the return slot at frame offset -Cp.stack_size into r0 by size t: 1 byte, 2
        /// halfword, 4 word, 8 a pair into r0 and r1 with the second word at +4; t 3 or any other
        /// value emits nothing. Example: stack_size 8 with t 4 gives ldr r0,[r4,#-8].
        /// </summary>
        public static void return_val(int t)
        {
            switch (t)
            {
                case 1:
                    ldb_d0_mem(START_VSTACK - Cp.stack_size); break;
                case 2:
                    ldw_d0_mem(START_VSTACK - Cp.stack_size); break;
                case 3:
                    break;
                case 4:
                    ld_d0_mem(START_VSTACK - Cp.stack_size);
                    break;
                case 8:
                    ld_d0_mem(START_VSTACK - Cp.stack_size);
                    ld_d1_mem((START_VSTACK - Cp.stack_size + 4));
                    break;
            }
        }


        /// <summary>
        /// Records "pc CALL label" before a zero movw/movt r5 pair that the call patcher fills,
        /// then emits blx r5; r5 is among the registers push_pc saves.
        /// </summary>
        static public void call_label(string label)
        {
            BuilderUtils.fprintf(PxArmCod32Net.jp, "{0} CALL {1}\r\n",PxArmCod32Net.pc,label);
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   CALL {0} [...",label);
            asm_movw_reg(5, 0);
            asm_movt_reg(5, 0);
            BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   blx r5 ...]\t\t\t;");
            PxArmCod32Net.asm_code_(C_BLX_R5);
        }

        static public void call_ad(int ad)
        {
	        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   CALL_IFS #{0:X08}H [...",ad);
	        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   blx r5 ...]\t\t\t;");
        }

        /// <summary>
        /// Calls the address held by the pending or top value through blx r0; bit 0 of that value
        /// selects Thumb state, as blx requires.
        /// </summary>
        static public void call_stack()
        {
	        opt_pop_d0(0);
	        BuilderUtils.fprintf(PxArmCod32Net.t, "\r\n   blx r0\t\t\t\t;");
	        PxArmCod32Net.asm_code_(C_BLX_R0);
        }

        /// <summary>
        /// Converts the word just pushed by calling CALL_LTOF, drops its 4 bytes and marks the
        /// result as a pair (kind 22); flag_cv is cleared so scrivi_push does not convert again.
        /// </summary>
        static private void cv_ltof1()
        {
	        call_lib("CALL_LTOF",CALL_LTOF);
	        add_sp(4);
	        PxArmCod32Net.flag_push = 22;
	        PxArmCod32Net.flag_cv = 0;
        }
        /// <summary>
        /// Converts the pair just pushed by calling CALL_FTOL, drops its 8 bytes and leaves the
        /// result in r0 as kind 7, clearing flag_cv.
        /// </summary>
        static private void cv_ftol1()
        {
	        call_lib("CALL_FTOL",CALL_FTOL);
	        add_sp(8);
	        PxArmCod32Net.flag_push = 7;
	        PxArmCod32Net.flag_cv = 0;
        }
    }

}
