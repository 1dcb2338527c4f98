/*
 * Represents one dotted prefix of the embedded sample resource names as a folder in the sample
 * tree. Its children are found by filtering SampleProject's static project and folder lists for
 * items whose ParentFolder equals this folder, with separate cached arrays for the normal and the
 * SC10 lists. Folders are built freely from strings, so identity rests on the overridden Equals,
 * GetHashCode and == operators, which compare full names.
 */
using System;

using System.Collections.Generic;
using System.Linq;
using CALVAVO.Language;
using CALVAVO.Model;
using CALVAVO.Model.Interfaces;
using CALVAVO.Model.Services;
using CALVAVO.ViewModel.Command;
using CALVAVO.ViewModel.Dialogs;

namespace CALVAVO.ViewModel.Samples
{
    public class SampleProjectFolder : ViewModelBase
    {
        private readonly String _fullName;
        /// <summary>
        /// Each array is filled on first access and kept for this instance only; another instance
        /// with the same name builds its own.
        /// </summary>
        private ViewModelBase[] _children;
        private ViewModelBase[] _childrenSc10;

        public SampleProjectFolder(String fullName)
        {
            _fullName = fullName;
        }


        public String Name
        {
            get
            {
                // The last dotted part is the display name; "CALVAVO.Samples.Basic" shows as "Basic".
                return NameParts.Skip(NameParts.Length - 1).First();
            }
        }


        public ViewModelBase[] Children
        {
            get
            {
                if (_children == null)
                {
                    // Projects come first, then subfolders; the == test compares full names, so a
                    // freshly built ParentFolder matches this folder.
                    List<ViewModelBase> applications = SampleProject.SampleApplications().Where(sa => sa.ParentFolder == this).OfType<ViewModelBase>().ToList();
                    List<ViewModelBase> folders = SampleProject.SampleFolders().Where(f => f.ParentFolder == this).OfType<ViewModelBase>().ToList();


                    _children = applications.Concat(folders).ToArray();
                }

                return _children;
            }
        }

        public ViewModelBase[] ChildrenSc10
        {
            get
            {
                if (_childrenSc10 == null)
                {
                    List<ViewModelBase> applications = SampleProject.SampleApplicationsSc10().Where(sa => sa.ParentFolder == this).OfType<ViewModelBase>().ToList();
                    List<ViewModelBase> folders = SampleProject.SampleFoldersSc10().Where(f => f.ParentFolder == this).OfType<ViewModelBase>().ToList();


                    _childrenSc10 = applications.Concat(folders).ToArray();
                }

                return _childrenSc10;
            }
        }

        public SampleProjectFolder ParentFolder
        {
            get
            {
                // Dropping the last part gives the parent: "CALVAVO.ViewModel.Samples" has the
                // parent "CALVAVO.ViewModel", and a one-part name such as "CALVAVO" has none.
                String path = String.Join(".", NameParts.Take(NameParts.Length - 1).ToArray());

                if (path == null || path.Length == 0)
                {
                    return null;
                }

                return new SampleProjectFolder(path);
            }
        }


        public String[] NameParts
        {
            get
            {
                String[] chars = new String[] { "." };
                // Uses the same "xsc" filter as SampleProject.NameParts, so the folder parts line
                // up with project parts.
                return _fullName.Split(chars, StringSplitOptions.RemoveEmptyEntries).Where(s => s.ToLower() != "xsc").ToArray();
            }
        }

        public override bool Equals(object obj)
        {
            if ((obj as SampleProjectFolder) == null)
            {
                return false;
            }
            SampleProjectFolder other = (SampleProjectFolder)obj;

            // Equality and hashing use the raw full name, compared ordinally and case-sensitively,
            // which lets Distinct in SampleProject.SampleFolders merge the same folder reached
            // from different projects.
            return _fullName == other._fullName;
        }

        public override int GetHashCode()
        {
            return _fullName.GetHashCode();
        }

        public static bool operator ==(SampleProjectFolder a, SampleProjectFolder b)
        {
            // The same reference is equal, which includes both being null; exactly one null is not
            // equal.
            if ((object)a == (object)b)
                return true;

            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            return a._fullName == b._fullName;
        }

        public static bool operator !=(SampleProjectFolder a, SampleProjectFolder b)
        {
            return !(a == b);
        }
    }
}
