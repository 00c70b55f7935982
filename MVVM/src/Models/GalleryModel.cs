/*
 * Shows, adds and removes the pictures attached to one tree node, keeping an observable ImageList
 * in step with the picture detail rows in the database. Init fixes the tree, makes a new
 * ImageProcessing and a new list, then InitGallery loads that tree's stored pictures. Add resizes
 * each chosen file, stores it as a Base64 detail row under the Picture key and appends it with the
 * row's new Id. Delete removes the selected picture's row and list entry. Every operation catches
 * and logs its own exceptions and returns the current ImageList.
 */
using Database;
using Domain.Client;
using Helpers;
using LangDictionary.Properties;
using Microsoft.Win32;
using MVVM.CustomControls;
using MVVM.WindowService;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media.Imaging;

namespace MVVM.Models
{
    public class GalleryModel : ObservableObject
    {
        #region Private Fields
        /// <summary>
        /// Replaced on each Init call; both loading and adding use it to resize images and convert
        /// between images, byte arrays and BitmapImage.
        /// </summary>
        private ImageProcessing _imageProcessing;
        private ObservableCollection<ImageGallery> _imageList;
        private ImageGallery _selectedImage;
        /// <summary>
        /// Add reads its Id to find the tree that new pictures belong to, so Add needs a non-null
        /// tree from Init.
        /// </summary>
        private Tree _treeSelected;
        #endregion Private Fields

        #region Public Constructors
        public GalleryModel(Tree treeSelected)
        {
            Init(treeSelected);
        }
        #endregion Public Constructors

        #region Public Properties
        public ObservableCollection<ImageGallery> ImageList
        {
            get { return _imageList; }
            set { SetProperty(ref _imageList, value); }
        }
        public ImageGallery SelectedImage
        {
            get { return _selectedImage; }
            set { SetProperty(ref _selectedImage, value); }
        }
        #endregion Public Properties

        #region Public Methods
        /// <summary>
        /// The constructor calls this, and a caller can call it again to switch trees, since it
        /// swaps in a fresh ImageList rather than clearing the old one. A null tree leaves the list
        /// empty.
        /// </summary>
        public ObservableCollection<ImageGallery> Init(Tree treeSelected)
        {
            _treeSelected = treeSelected;
            _imageProcessing = new ImageProcessing(512, 512);
            ImageList = new ObservableCollection<ImageGallery>();
            InitGallery(treeSelected);
            return ImageList;
        }

        public ObservableCollection<ImageGallery> Add()
        {
            try
            {
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Filter = "Image files (*.jpg, *.jpeg, *.jpe, *.bmp, *.png) | *.jpg; *.jpeg; *.jpe; *.bmp; *.png";
                dialog.Multiselect = true;
                // ShowDialog returns a nullable bool, so a cancelled or closed dialog (false or
                // null) adds nothing.
                if (dialog.ShowDialog() == true)
                {
                    // One connection serves the tree lookup and every insert in the batch. Any
                    // exception, such as a missing tree or an unreadable file, ends the loop, and
                    // files saved before it stay in both the database and the list.
                    using (DatabaseConnection dbClient = new DatabaseConnection())
                    {
                        Tree tree = dbClient.DbClient.ClientControllerManager.TreeControllers.GetTrees().Where(x => x.Id == _treeSelected.Id).FirstOrDefault();
                        foreach (var item in dialog.FileNames)
                        {
                            byte[] imageArray;
                            // Disposing the loaded and resized images right after taking their
                            // bytes frees the file handle that Image.FromFile keeps open.
                            using (var image = System.Drawing.Image.FromFile(item))
                            using (var resized = _imageProcessing.ImageResize(image))
                            {
                                imageArray = _imageProcessing.ImageToByteArray(resized);
                            }

                            // The stored value is the BitmapImage re-encoded to bytes, not the
                            // resized bytes, so InitGallery later decodes exactly what was saved.
                            BitmapImage bitImage = _imageProcessing.ConvertImageToBitMapImage(imageArray);
                            TreeDetails treeDetails = new TreeDetails()
                            {
                                Key = Convert.ToString(DataTypes.Enums.TREE_DETAILS_DEVICE_TYPES.Picture),
                                Value = Convert.ToBase64String(_imageProcessing.BitMapImageToByteArray(bitImage)),
                                TreeId = tree.Id
                            };
                            // The Id from the insert goes on the gallery item, so Delete can find
                            // this row again without reloading.
                            treeDetails.Id = dbClient.DbClient.ClientControllerManager.TreeDetailsControllers.AddTreeDetails(treeDetails);
                            ImageList.Add(new ImageGallery { ImageData = bitImage, Id = treeDetails.Id });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            return ImageList;
        }
        public ObservableCollection<ImageGallery> Delete()
        {
            try
            {
                // With nothing selected, the user sees an information popup and neither the
                // database nor the list changes.
                if (_selectedImage != null)
                {
                    using (DatabaseConnection dbClient = new DatabaseConnection())
                    {
                        TreeDetails treeDetail = dbClient.DbClient.ClientControllerManager.TreeDetailsControllers.GetTreeDetailsById(SelectedImage.Id);
                        dbClient.DbClient.ClientControllerManager.TreeDetailsControllers.RemoveTreeDetails(treeDetail);
                        // The database row is removed first, and the list entry is then found by
                        // comparing each item to SelectedImage with ==.
                        ImageList.Remove(ImageList.Where(x => x == SelectedImage).FirstOrDefault());
                    }
                }
                else
                {
                    MessagePopupWindow message = new MessagePopupWindow(Resource.Warning, Resource.ImageNotSelected, DataTypes.Enums.MESSAGE_POPUP_TYPES.INFORMATION);
                    message.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            return ImageList;
        }
        #endregion Public Methods

        #region Private Methods
        private void InitGallery(Tree treeSelected)
        {
            try
            {
                if (treeSelected != null)
                {
                    using (DatabaseConnection dbClient = new DatabaseConnection())
                    {
                        // Only rows for this tree whose Key is the Picture enum name are loaded.
                        // That is the name Add writes through Convert.ToString, so its Value is
                        // Base64 that decodes back to image bytes. If one row fails, the loop
                        // stops and only the earlier pictures stay listed.
                        var ret = dbClient.DbClient.ClientControllerManager.TreeDetailsControllers.GetTreeDetails().Where(x => x.TreeId == treeSelected.Id && x.Key == DataTypes.Enums.TREE_DETAILS_DEVICE_TYPES.Picture.ToString()).ToArray();
                        for (int i = 0; i < ret.Length; i++)
                        {
                            ImageList.Add(new ImageGallery
                            {
                                Id = ret[i].Id,
                                ImageData = _imageProcessing.ConvertImageToBitMapImage(Convert.FromBase64String(ret[i].Value))
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }
        #endregion Private Methods
    }
}
