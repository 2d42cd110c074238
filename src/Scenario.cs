/**
 * DESCRIPTION:
 *	This file contains methods for the Scenario class, which holds the overall game setup.
 **/

using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;



namespace BattleMeister
{
    /**
     * Scenario: This class holds all the info that makes up a scenario or game setup
     **/
    public class Scenario
    {
        /* data */
        public string ident;                    /* identifier for the scenario */
        public string title;                    /* title for the scenario */
        /// <summary>
        /// One entry per DESC line, kept in file order.
        /// </summary>
        public List<string> desclist;           /* list of lines describing scenario */
        public AllianceList allist;             /* supply list of allies for this scenario */
        public UnitList unlist;                 /* units initial disposition */
        public Parms parms;
        /// <summary>
        /// Squares in the order readBoard read them. loadBoard copies them into the live board.
        /// </summary>
        private List<Square> sqlist;            /* saved copy of squares making up the map */

        /**
         * constructor
         **/
        public Scenario()
        {
            MyLog.WriteLine("Scenario: start");
            // "???" stays as the ident when loading fails; ScenScreen tests for it.
            ident = "???";
            title = "???";
            desclist = new List<string>();
            allist = new AllianceList();
            unlist = new UnitList();
            parms = new Parms();
            sqlist = new List<Square>();
        }

        /**
         * load a scenario fil
         * args: filename
         * returns: true on success, false on failure.
         **/
        public bool load(string fname)
        {
            FileStream fs1 = null;
            int rc = 0;

            // Sections are read from one stream in fixed order: IDENT, TITLE, DESC, PARMS, SIDE,
            // BOARD, UNIT. PARMS must come before SIDE and BOARD because they use its board size.
            MyLog.WriteLine("\r\nScenario.load:1: fname=" + fname);

            /* open the file */
            try { fs1 = File.OpenRead(fname); }
            catch (Exception e) {
                MyLog.WriteLine("readGameFile: failed to open file " + fname);
                MyLog.WriteLine("Exception is: " + e.ToString());
                return false;
            }

            /************* read the file, lines until EOF **************/
            try
            {
                /* IDENT - read the IDENT section */
                if (readIdent(fs1) < 0)
                {
                    MyLog.WriteLine("Scenario.load: Unable to load IDENT section, rc=" + rc + "!");
                    fs1.Close();
                    return false;
                }

                /* TITLE - read the TITLE section */
                if (readTitle(fs1) < 0)
                {
                    MyLog.WriteLine("Scenario.load: Unable to load TITLE section, rc=" + rc + "!");
                    fs1.Close();
                    return false;
                }

                /* DESC - read the DESC section */
                if (readDesc(fs1) < 0)
                {
                    MyLog.WriteLine("Scenario.load: Unable to load DESC section, rc=" + rc + "!");
                    fs1.Close();
                    return false;
                }

                /* PARMS - read the PARMS section */
                if (parms.readParms(fs1) < 0)
                {
                    MyLog.WriteLine("Scenario.load: Unable to load PARMS section, rc=" + rc + "!");
                    fs1.Close();
                    return false;
                }

                /* SIDE - read the SIDE section, add alliances and players */
                if (readSide(fs1, parms.getWmax(), parms.getHmax()) < 0)
                {
                    MyLog.WriteLine("Scenario.load: Unable to load SIDE section, rc=" + rc + "!");
                    fs1.Close();
                    return false;
                }

                /* BOARD - read the BOARD section */
                if (readBoard(fs1, parms.getWmax(), parms.getHmax()) < 0)
                {
                    MyLog.WriteLine("Scenario.load: Unable to load BOARD section, rc=" + rc + "!");
                    fs1.Close();
                    return false;
                }

                /* UNIT - read the UNIT section */
                String rv;
                // readUnit returns null on success and a message on failure, unlike the
                // int-returning readers.
                if ((rv = unlist.readUnit(fs1)) != null)
                {
                    MyLog.WriteLine("Scenario.load: Unable to load UNIT section, result=" + rv + "!");
                    fs1.Close();
                    return false;
                }
            }
            catch (Exception e)
            {
                // Exceptions from the readers end up here, e.g. a non-numeric field in readSide.
                // Data from sections read before the failure stays in this object.
                MyLog.WriteLine("Scenario.load: failed to read " + fname);
                MyLog.WriteLine("Exception is: " + e.ToString());
                fs1.Close();
                return false;
            }

            /*** all through with the file, so close it and clean up ***/
            fs1.Close();
            MyLog.WriteLine("Scenario.load: Finished read success, scenario is:");
            // The scenario is logged only after a full successful read.
            logit(MyLog.Level.MODERATE);

            return true;
        }

        /**
         * read the scenario IDENT section.
         * 
         * The IDENTification section gives the trinary format identifier (for file
         * identification purposes and an optional description.
         * 
         * args: incoming data stream
         * returns: 0 on success, -n on failure.
         **/
        public int readIdent(FileStream fs1)
        {
            string s;

            /* read the 'IDENT' line, ignore leading '#' */
            if ((s = Utility.readRealLine(fs1)) == null)
            {
                MyLog.WriteLine("readIdent: Unexpected EOF!");
                // -3 means the label is missing; later failures return -4 or -5.
                return -3;
            }
            if (s.CompareTo("IDENT") != 0)
            {
                MyLog.WriteLine("readIdent: Missing Ident label!");
                return -3;
            }

            /* read ident (one-line) section, 149 chars or less  */
            if ((s = Utility.readLine(fs1)) == null)
            {
                MyLog.WriteLine("readIdent: Missing Ident data line!");
                return -4;
            }
            ident = s;

            /* read the 'ENDIDENT' line */
            if ((s = Utility.readRealLine(fs1)) == null)
            {
                MyLog.WriteLine("readIdent: Missing ENDIDENT line!");
                return -4;
            }
            if (s.CompareTo("ENDIDENT") != 0)
            {
                MyLog.WriteLine("readIdent: Didn't get ENDIDENT marker!");
                // -5 means a different line stood where ENDIDENT belongs; -4 means the stream
                // ended.
                return -5;
            }

            /* return success */
            return 0;
        }

        /**
         * read the scenario TITLE section.
         * 
         * The TITLE section gives an (optional) title, useful for displaying when the
         * player(s) choose a game to play, if there are more than one available.
         * 
         * args: incoming data stream
         * returns: 0 on success, -n on failure.
         **/
        public int readTitle(FileStream fs1)
        {
            string s;

            /* read the 'TITLE' line, ignore leading '#' */
            if ((s = Utility.readRealLine(fs1)) == null)
            {
                MyLog.WriteLine("readTitle: Unexpected EOF!");
                return -3;
            }
            if (s.CompareTo("TITLE") != 0)
            {
                MyLog.WriteLine("readTitle: Missing title label!");
                return -3;
            }

            /* read title (one-line) section, 149 chars or less  */
            if ((s = Utility.readLine(fs1)) == null)
            {
                // readLine takes the next line verbatim as the title.
                MyLog.WriteLine("readTitle: Missing title data line!");
                return -4;
            }
            title = s;

            /* read the 'ENDTITLE' line */
            if ((s = Utility.readRealLine(fs1)) == null)
            {
                MyLog.WriteLine("readTitle: Missing ENDTITLE line!");
                return -4;
            }
            if (s.CompareTo("ENDTITLE") != 0)
            {
                MyLog.WriteLine("readTitle: Didn't get ENDTITLE marker!");
                // -5 means a wrong closing marker; -4 means the stream ended.
                return -5;
            }

            /* return success */
            return 0;
        }

        /**
         * read the scenario DESC section.
         * 
         * The DESC section gives an (optional) textual description, useful for displaying
         * when the player(s) choose a game to play (sometimes with some elaboration, like
         * provisions for victory conditions and/or other rules elaborations.
         * 
         * args: incoming data stream
         * returns: 0 on success, -n on failure.
         **/
        public int readDesc(FileStream fs1)
        {
            string s;

            /* read the 'DESC' line, ignore leading '#' */
            if ((s = Utility.readRealLine(fs1)) == null)
            {
                MyLog.WriteLine("readDesc: Unexpected EOF!");
                return -3;
            }
            if (s.CompareTo("DESC") != 0)
            {
                MyLog.WriteLine("readDesc: Missing title label!");
                return -3;
            }

            /* read desc section, 149 chars or less  */
            for (;;)
            {
                // Lines are taken verbatim, so blank lines become description lines. Only an exact
                // "ENDDESC" ends the section.
                if ((s = Utility.readLine(fs1)) == null)
                {
                    MyLog.WriteLine("readDesc: Missing title data line!");
                    // Lines read before the stream ended remain in desclist.
                    return -4;
                }

                /* check for 'ENDDESC' marker, find it and breakout */
                if (s.CompareTo("ENDDESC") == 0)
                {
                    break;
                }

                /* store the text, continue reading */
                desclist.Add(s);
            }

            /* return success */
            return 0;
        }

        /**
         * read the scenario BOARD section.
         * 
         * The BOARD section describes the intended map contents, throug a list of square
         * objects' contents.
         * 
         * args: incoming data stream
         * returns: 0 on success, -n on failure.
         **/
        public int readBoard(FileStream fs, int wmax, int hmax)
        {
            string s;

            /* read the 'BOARD' line, ignore leading '#' */
            if ((s = Utility.readRealLine(fs)) == null)
            {
                MyLog.WriteLine("readBoard: Unexpected EOF!");
                return -3;
            }
            if (s.CompareTo("BOARD") != 0)
            {
                MyLog.WriteLine("readBoard: Missing BOARD label!");
                return -3;
            }
            MyLog.WriteLine("readBoard:1: got BOARD line okay", MyLog.Level.MODERATE);

            /* read each square from input file */
            do
            {
                // s1.read returns null for each square read. Any other string ends the loop, and
                // only successfully read squares are stored.
                Square s1 = new Square();
                /* read a single square, results status returned. end of board returns "ENDBOARD".
				 * file format/square number, x, y will be determined by counting squares read */
                if ((s = s1.read(fs, wmax, hmax)) == null)
                    this.sqlist.Add(s1);
            }
            while (s == null);

            /* check for ENDBOARD */
            if (s.CompareTo("ENDBOARD") != 0)
            {
                // Any result other than "ENDBOARD", including an error message from Square.read,
                // is reported here as -4.
                MyLog.WriteLine("readBoard: Missing ENDBOARD label!");
                return -4;
            }

            /* that's all we need to do for now */
            return 0;
        }

        /**
         * read the scenario "SIDE" section.
         *
         **/
        public int readSide(FileStream fs, int wmax, int hmax)
        {
            string s;
            Alliance current_alliance = null;

            /* read the 'SIDE' line, ignore leading '#' */
            if ((s = Utility.readRealLine(fs)) == null)
            {
                MyLog.WriteLine("readSide: Unexpected EOF!");
                return -3;
            }
            if (s.CompareTo("SIDE") != 0)
            {
                MyLog.WriteLine("readSide: Missing SIDE label!");
                return -3;
            }
            MyLog.WriteLine("readSide:1: got SIDE line okay", MyLog.Level.MODERATE);

            /* each time we arrive, we should be positioned at the start of a line */
            for ( ; ; )
            {
                /* read a real line */
                if ((s = Utility.readRealLine(fs)) == null)
                {
                    MyLog.WriteLine("readSide: Unexpected EOF!");
                    return -4;
                }

                /* looks like "a:ally_name:max_armies" to define an alliance
				 * or "p:pcolor:player_name:role:is_ai:cash" to define a player */
                if (s[0] == 'a')
                {
                    /* alliance line: split at ':' characters, count should be 3 */
                    string[] fields = s.Split(new Char[] { ':' });
                    // Expects e.g. "a:name:3". A non-numeric third field makes Convert.ToInt32
                    // throw, which load catches.
                    if (fields.Length != 3)
                    {
                        MyLog.WriteLine("readSide: line '" + s + "' has " + fields.Length
                                    + " fields, needs " + 3 + "!");
                        return -2;
                    }

                    /* add the new alliance to the list */
                    if ((current_alliance = allist.add(fields[1], Convert.ToInt32(fields[2]))) == null)
                    {
                        MyLog.WriteLine("readSide: can't add alliance " + fields[1] + "!");
                        return -2;
                    }
                }
                else if (s[0] == 'p')
                {
                    /* player line: split at ':' characters, count should be 6 */
                    string[] fields = s.Split(new Char[] { ':' });
                    // Six fields: tag, colour letter, name, role, is_ai, cash. Only the first
                    // character of the colour and role fields is used, and cash goes through
                    // int.Parse.
                    if (fields.Length != 6)
                    {
                        MyLog.WriteLine("readSide: line '" + s + "' has " + fields.Length
                                    + " fields, needs " + 5 + "!");
                        return -2;
                    }

                    /* add the new player to the current alliance */
                    if (current_alliance == null || current_alliance.add_player(Utility.ColorLetterToColor(fields[1][0]),
                        fields[2], fields[3][0], fields[4], int.Parse(fields[5])) == null)
                    {
                        MyLog.WriteLine("readSide: can't add player " + fields[1][0] + "!");
                        return -3;
                    }
                }
                else if (s.CompareTo("ENDSIDE") == 0)
                {
                    /* success - we're all through! :-) */
                    return 0;
                }
                else
                {
                    // Any other line, including a misspelt ENDSIDE, stops the read with -2.
                    MyLog.WriteLine("readSide: Unknown line '" + s + "'!");
                    return -2;
                }
            }
        }

        /**
         * load board
         * copy the incoming board into the saved board squares list,
         * then duplicate into the live board for play.
         **/
        public bool loadBoard(Board board)
        {
            /* set size of board */
            board.setWmax(parms.getWmax());
            // The board size is set before squares are copied in.
            board.setHmax(parms.getHmax());

            /* copy square contents */
            for (int x = 0; x < this.sqlist.Count; x++) {
                Square sq;
                sq = this.sqlist[x];
                // Each square is copied together with the unit list. The result is always true.
                board.copySquare(sq, unlist);
            }
            return true;
        }

        /**
         * save this scenario in a file
         **/
        public bool save(string fname)
        {
            FileStream fs1 = null;
            int rc = 0;

            /* log call to this function */
            MyLog.WriteLine("Scenario.save:1: fname=" + fname + ", scenario is:");
            // Logs the scenario before writing anything.
            logit(MyLog.Level.MODERATE);

            /************* open file **************/
            try { fs1 = File.Create(fname); }
            catch (Exception e)
            {
                MyLog.WriteLine("Scenario.save: failed to open file " + fname);
                MyLog.WriteLine("Exception is: " + e.ToString());
                // File.Create truncates an existing file.
                return false;
            }

            /************* write the file, section by section **************/
            /* IDENT - write the IDENT section */
            if (writeIdent(fs1) < 0)
            {
                MyLog.WriteLine("Scenario.save: Unable to save IDENT section, rc=" + rc + "!");
                fs1.Close();
                return false;
            }

            /* TITLE - write the TITLE section */
            if (writeTitle(fs1) < 0)
            {
                MyLog.WriteLine("Scenario.save: Unable to save TITLE section, rc=" + rc + "!");
                fs1.Close();
                return false;
            }

            /* DESC - write the DESC section */
            if (writeDesc(fs1) < 0)
            {
                MyLog.WriteLine("Scenario.save: Unable to load DESC section, rc=" + rc + "!");
                fs1.Close();
                return false;
            }

            /* PARMS - write the PARMS section */
            if (parms.writeParms(fs1) < 0)
            {
                MyLog.WriteLine("Scenario.save: Unable to load PARMS section, rc=" + rc + "!");
                fs1.Close();
                return false;
            }

            /* SIDE - write the SIDE section, alliances and players */
            if (writeSide(fs1, parms.getWmax(), parms.getHmax()) < 0)
            {
                MyLog.WriteLine("Scenario.save: Unable to load SIDE section, rc=" + rc + "!");
                fs1.Close();
                return false;
            }

            /* BOARD - write the BOARD section */
            if (writeBoard(fs1, parms.getWmax(), parms.getHmax()) < 0)
            {
                MyLog.WriteLine("Scenario.save: Unable to load BOARD section, rc=" + rc + "!");
                fs1.Close();
                return false;
            }

            /* UNIT - write the UNIT section */
            String rv;
            // null means success, as in readUnit.
            if ((rv = unlist.writeUnit(fs1)) != null)
            {
                MyLog.WriteLine("Scenario.save: Unable to load UNIT section, result=" + rv + "!");
                fs1.Close();
                return false;
            }

            /**************  all done, so close the file and clean up ****************/
            fs1.Close();
            MyLog.WriteLine("Scenario.save: saved scenario file successfully");

            return true;
        }

        /**
         * write the scenario IDENT section.
         * 
         * The IDENTification section gives the trinary format identifier (for file
         * identification purposes and an optional description.
         * 
         * args: incoming data stream
         * returns: 0 on success, -n on failure.
         **/
        public int writeIdent(FileStream fs1)
        {
            /* write the 'IDENT' line */
            Utility.writeString(fs1, "IDENT\n" + ident + "\nENDIDENT\n");

            /* return success */
            return 0;
        }

        /**
         * write the scenario TITLE section.
         * 
         * The TITLE section gives an (optional) title, useful for displaying when the
         * player(s) choose a game to play, if there are more than one available.
         * 
         * args: incoming data stream
         * returns: 0 on success, -n on failure.
         **/
        public int writeTitle(FileStream fs1)
        {
            /* write the 'TITLE' line */
            Utility.writeString(fs1, "TITLE\n" + title + "\nENDTITLE\n");

            /* return success */
            return 0;
        }

        /**
         * write the scenario DESC section.
         * 
         * The DESC section gives an (optional) textual description, useful for displaying
         * when the player(s) choose a game to play (sometimes with some elaboration, like
         * provisions for victory conditions and/or other rules elaborations.
         * 
         * args: incoming data stream
         * returns: 0 on success, -n on failure.
         **/
        public int writeDesc(FileStream fs1)
        {
            /* write the 'DESC' line */
            Utility.writeString(fs1, "DESC\n");

            /* write desc section, one line per entry */
            foreach (String str in desclist)
                Utility.writeString(fs1, str + "\n");

            /* write the 'ENDDESC' line */
            Utility.writeString(fs1, "ENDDESC\n");
            /* return success */
            return 0;
        }


        /**
         * write the scenario "SIDE" section.
         *
         **/
        public int writeSide(FileStream fs, int wmax, int hmax)
        {
            Utility.writeString(fs, "SIDE\n");   /* SIDE */
            // Alliances come from Utility.allist rather than this scenario's allist, so the saved
            // SIDE section reflects the live game.
            for (int i = 0; i < Utility.allist.size(); i++)
            {
                Alliance ally = Utility.allist.get(i);
                // Stops at the first alliance that fails to write. Everything already written
                // stays in the file.
                if (!ally.write(fs))
                {
                    MyLog.WriteLine("writeSide: writeAlliance failed!");
                    return -1;
                }
            }
            Utility.writeString(fs, "ENDSIDE\n");        /* ENDSIDE */

            /* success - we're all through! :-) */
            return 0;
        }

        /**
         * write the scenario BOARD section.
         * 
         * The BOARD section describes the intended map contents, throug a list of square
         * objects' contents.
         * 
         * args: incoming data stream
         * returns: 0 on success, -n on failure.
         **/
        public int writeBoard(FileStream fs, int wmax, int hmax)
        {
            /* write the 'BOARD' line */
            if (!Utility.writeString(fs, "BOARD\n"))
                return -1;

            /* write square notation for BOARD section...  */
            Utility.writeString(fs, "# 0=clear, 1=forest, 2=rough, 3=capital, 4=water, 5=town\n");

            /* write each square type, in board order, one row at a time */
            for (int r = 0; r < Utility.board.getHmax(); r++)
            {
                // The square header comment is repeated before each row. Rows go top to bottom
                // with the column varying fastest, taken from the live Utility.board, not sqlist.
                Utility.writeString(fs, "# over:down:own:terrain:armyid:obj\n");
                for (int c = 0; c < Utility.board.getWmax(); c++)
                    Utility.board.getSquare(c, r).write(fs);
            }

            /* write "ENDBOARD" to file */
            Utility.writeString(fs, "ENDBOARD\n");
            // Only the BOARD line's write result is checked; the others are ignored.
            return 0;
        }

        /**
         * log a trace of this whole scenario, for debugging
         **/
        public void logit(MyLog.Level lvl)
        {
            MyLog.WriteLine("Scenario.logit: ident='" + ident + "', title='" + title + "', parms:", lvl);
            parms.logit(lvl);

            /* allilist */
            allist.logit(lvl);

            /* squares are loaded in row order */
            MyLog.WriteLine("    Square List: Count="
                + sqlist.Count, lvl);
            // This is the saved copy from the file, not the live board.
            for (int l = 0; l < sqlist.Count; l++)
            {
                MyLog.Write("    [" + l + "] ", lvl);
                sqlist[l].logit(lvl);
            }
            MyLog.WriteLine("    End of Square List", lvl);

            /* units */
            unlist.logit(lvl);

            /* all done :-) */
            MyLog.WriteLine("End of Scenario\r\n", lvl);
        }
    }
}
